/*
 * Runs optional install or uninstall command scripts located through FileSystemManager, passing
 * folder and config values as quoted arguments. Each run starts a hidden process, copies its
 * standard output and error into the log, waits for exit and returns the exit code. A missing
 * script counts as success and returns 0; any exception while starting or reading the process
 * returns -1.
 */
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Logging;
using Velrovo.Platform.SelfUpdate.ConfigFiles;

namespace Velrovo.Platform.SelfUpdate
{
    internal class ScriptRunner
    {
        public static readonly string INSTALL_SCRIPT_NAME = "install.cmd";
        public static readonly string UNINSTALL_SCRIPT_NAME = "uninstall.cmd";

        private LauncherConfigFile launcherConfig;
        private FileSystemManager fm;
        public ScriptRunner(LauncherConfigFile launcherConfig)
        {
            this.launcherConfig = launcherConfig;
            // The file system manager built here supplies the script paths and the scripting
            // folder used below.
            this.fm = new FileSystemManager(this.launcherConfig);
        }

        /// <summary>
        /// Run install script from installation folder (NOT bin folder).
        /// </summary>
        /// <returns>Script exit code</returns>
        public int RunInstallScript()
        {
            bool exists = fm.InstallScriptExists;
            Log.Info("Looking for install script: " + (exists ? "Script found." : "No install script available.") + ".");

            // A missing script is reported as 0, the same as a script that exited cleanly.
            if (!exists) return 0;
            return RunScriptAndWait(fm.InstallScriptFilename);
        }
        /// <summary>
        /// Run  uninstall script from installation folder (NOT bin folder).
        /// </summary>
        /// <returns>Script exit code</returns>
        public int RunUninstallScript()
        {
            bool exists = fm.UninstallScriptExists;
            Log.Info("Looking for uninstall script: " + (exists ? "Script found." : "No uninstall script available.") + ".");

            if (!exists) return 0;
            return RunScriptAndWait(fm.UninstallScriptFilename);
        }

        /// <summary>
        /// Run install script or script from uninstall folder.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private int RunScriptAndWait(string filename)
        {
            try
            {
                Log.Info("Running script: " + filename);

                Process scriptProcess = new Process()
                {
                    StartInfo =
                        {
                            WindowStyle = ProcessWindowStyle.Hidden,
                            CreateNoWindow = true,
                            UseShellExecute = false,
                            FileName = filename,
                            Arguments = $"{QuoteArgument(fm.BinScriptingFolder)} {QuoteArgument(Path.GetDirectoryName(App.Assemblies.Exe.FullPath))} {QuoteArgument(App.Assemblies.Exe.FullPath)} {QuoteArgument(launcherConfig.CompanyName)} {QuoteArgument(launcherConfig.ProductFolder)}",
                            RedirectStandardError = true,
                            RedirectStandardOutput = true
                        }
                };
                scriptProcess.Start();

                // Standard error is read asynchronously while standard output is read to its end
                // on this thread; reading both synchronously one after the other can block if the
                // script fills the other pipe's buffer.
                Task<string> errorReader = scriptProcess.StandardError.ReadToEndAsync();
                string outputResult = scriptProcess.StandardOutput.ReadToEnd();
                string errorResult = errorReader.Result;
                if (!string.IsNullOrEmpty(outputResult))
                {
                    Log.Info(outputResult);
                }
                if (!string.IsNullOrEmpty(errorResult))
                {
                    Log.Error(errorResult);
                }

                // Called after both pipes are drained; ExitCode is only available once the process
                // has exited.
                scriptProcess.WaitForExit();

                int exitCode = scriptProcess.ExitCode;
                Log.Info($"Script finished with exit code {exitCode}.");
                return exitCode;
            }
            catch (System.Exception ex)
            {
                Log.Error("Script execution error: " + ex.Message);
                // Any exception, such as a script file that cannot be started, is logged and
                // reported as -1.
                return -1;
            }
        }

        /// <summary>
        /// Wraps a value in quotes, dropping quotes inside it so it stays one argument.
        /// </summary>
        private static string QuoteArgument(string? value)
        {
            // Quotes inside the value are removed rather than escaped: a"b gives "ab", and null
            // gives an empty quoted argument.
            return "\"" + (value ?? "").Replace("\"", "") + "\"";
        }

    }
}
