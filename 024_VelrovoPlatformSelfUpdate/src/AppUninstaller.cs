/*
 * Removes an installation once its process has quit. A ScriptRunner built from the launcher config
 * runs the uninstall script first. A FileSystemManager then cleans the local folders of each
 * listed profile, and the app, program-data and company folders are deleted after that. The
 * UninstallCompleted event reports the outcome both on the early exit and at the end. Company
 * folders are deleted only when FileSystemManager reports no other product of the company
 * installed in that location.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using Velrovo.Platform.Logging;
using Velrovo.Platform.SelfUpdate;
using Velrovo.Platform.SelfUpdate.ConfigFiles;
using Velrovo.Platform.Toolbox;
using static Velrovo.Platform.Toolbox.App;
using static Velrovo.Platform.Toolbox.App.Assemblies;

namespace Velrovo.Platform.SelfUpdate
{
    /// <summary>
    /// Uninstalls the current installation (including all shortcuts, launchers and local data)
    /// </summary>
    internal class AppUninstaller
    {
        // privates
        LauncherConfigFile launcherConfig;
        /// <summary>
        /// Profiles whose local folders get cleaned. An empty list leads to a single cleanup call
        /// without a profile name.
        /// </summary>
        List<string> profileNames;
        bool silentMode;
        ScriptRunner runner;


        public AppUninstaller(LauncherConfigFile launcherConfig, List<string> localUsers, 
            bool silentMode, string localExename)
        {
            this.launcherConfig = launcherConfig;
            profileNames = localUsers;
            this.silentMode = silentMode;
            this.runner = new ScriptRunner(this.launcherConfig);
        }


        public event UninstallCompletedEventHandler UninstallCompleted;
        protected virtual void OnUninstallCompleted(UninstallCompletedEventArgs e)
        {
            UninstallCompleted?.Invoke(this, e);
        }

        /// <summary>
        /// Uninstalls the exename
        /// </summary>
        /// <remarks>Caller should also cleanup start menu entries and urls</remarks>
        public void UninstallMe(IProcessManager processManager, bool deleteRoamingFolder = false)
        {
            // If the process does not quit, the method returns before the script runs or any
            // folder is touched.
            if (!processManager.WaitForProcessQuit(true))
            {
                OnUninstallCompleted(UninstallResult.FailedProcessRunning);
                return;
            }

            // The uninstall script runs before any folder is deleted.
            runner.RunUninstallScript();

            // Each cleanup result is combined with &=, so one failure keeps this false.
            bool result = true;
            FileSystemManager fsm = new FileSystemManager(launcherConfig);
            if (profileNames.Count == 0)
            {
                result &= fsm.CleanupLocalFolders(silentMode, processManager, true, true, deleteRoamingFolder);
            }
            else
            {
                foreach (string profileName in profileNames)
                {
                    result &= fsm.CleanupLocalFolders(silentMode, processManager, true, true, deleteRoamingFolder, profileName);
                }
            }

            // remove local app folders
            result &= CleanupFolder(fsm.LocalAppFolder);
            // The program-data folder is deleted only if it exists. The app folder above is
            // deleted unconditionally, so a missing one makes CleanupFolder return false.
            if (Directory.Exists(fsm.LocalProgramDataFolder))
            {
                result &= CleanupFolder(fsm.LocalProgramDataFolder);
            }

            // if there are no other products by company installed, remove company folders
            if (!fsm.OtherProductsInstalledLocal)
            {
                result &= CleanupFolder(fsm.LocalCompanyFolder);
            }
            // The roaming company folder is considered only when the caller asked for roaming data
            // to be deleted.
            if (deleteRoamingFolder && !fsm.OtherProductsInstalledRoaming)
            {
                result &= CleanupFolder(fsm.RoamingCompanyFolder);
            }
            OnUninstallCompleted(UninstallResult.Success);
        }

        /// <summary>
        /// Deletes the folder recursively and returns true. Any exception, such as a missing
        /// folder, a locked file or denied access, yields false instead of propagating.
        /// </summary>
        private bool CleanupFolder(string path)
        {
            try
            {
                Directory.Delete(path, true);
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
