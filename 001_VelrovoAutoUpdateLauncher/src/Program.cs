using System;
using System.Windows.Forms;

namespace Velrovo.AutoUpdate.Launcher
{
    /// <summary>
    /// The launcher's exit codes.
    /// </summary>
    public enum ReturnCode
    {
        SUCCESS = 0,
        USER_CANCEL,
        FAILED_CONFIG,
        FAILED_FILE_ACCESS,
        FAILED_NOT_LAUNCHABLE,
        FAILED_OTHER,
        FAILED_UNINSTALL,
        FATAL_INSTALL_FAILED,
        FATAL_ABORTED
    }

    static class Program
    {
        /// <summary>
        /// The command line, handed to the AppInstaller by frmMain.
        /// </summary>
        public static string[] args;

        /// <summary>
        /// Set by frmMain, returned as the exit code.
        /// </summary>
        public static ReturnCode RETURN_CODE = ReturnCode.SUCCESS;

        [STAThread]
        static int Main(string[] args)
        {
            EmbeddedDllHandler.Activate();
            Program.args = args;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var form = new frmMain();
            // The constructor disposes the form when the config can't be read.
            if (!form.IsDisposed)
            {
                // Under Mono the loop doesn't always end with the main form.
                form.FormClosed += (s, e) => Application.ExitThread();
                Application.Run(form);
            }
            return (int)RETURN_CODE;
        }
    }
}
