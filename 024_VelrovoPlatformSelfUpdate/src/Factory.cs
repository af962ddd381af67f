/*
 * Builds the helpers the self-updater uses: a download manager chosen by where the launcher
 * configuration says updates come from, and one process manager shared by every caller.
 */
namespace Velrovo.Platform.SelfUpdate
{
    using System.Windows.Forms;
    using Velrovo.Platform.Logging;

    using Velrovo.Platform.Toolbox;
    using Velrovo.Platform.SelfUpdate.ConfigFiles;

    internal static class Factory
    {     

        #region Member

        private static IProcessManager processManagerInstance;

        #endregion Member

        public static IDownloadManager CreateDownloadManager(LauncherConfigFile launcherConfig)
        {
            // The web source is tested first, so a configuration flagged as both web and UNC gets
            // the URL manager.
            if (launcherConfig.IsWebSource)
            {
                return new URLDownloadManager(launcherConfig);
            }
            else if (launcherConfig.IsUNCSource)
            {
                return new UNCDownloadManager(launcherConfig);
            }
            // If neither source type is set, callers get null and must check for it.
            return null;
        }

        public static IProcessManager CreateProcessManager()
        {
            if (processManagerInstance == null)
            {
                processManagerInstance = new ProcessManager();
            }

            return processManagerInstance;
        }
    }
}
