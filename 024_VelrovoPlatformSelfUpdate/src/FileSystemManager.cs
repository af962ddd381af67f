/*
 * Works out every on-disk location the launcher uses from the company and product names in the
 * launcher configuration, and reads, writes and deletes the files there. All paths follow one
 * pattern: a Windows base folder, then CompanyName, then ProductFolder, under
 * LocalApplicationData, roaming ApplicationData or CommonApplicationData. They are recomputed on
 * each read and not cached. The save methods write XML under one lock per instance and log
 * failures, throwing only when asked. Cleanup removes leftover patch files and, on request,
 * binaries, configuration and roaming data, optionally inside another user's profile by rewriting
 * the user-name segment of each path.
 */
namespace Velrovo.Platform.SelfUpdate
{
    using Microsoft.Win32;
    using System;
    using System.Diagnostics;
    using System.IO;

    using Velrovo.Platform.Toolbox;

    using Velrovo.Platform.Logging;
    using Velrovo.Platform.SelfUpdate.ConfigFiles;

    internal class FileSystemManager
    {
        #region Define

        /// <summary>
        /// These file and folder names are joined onto the product folders below; bin, update and
        /// scripts sit beneath LocalAppFolder.
        /// </summary>
        internal static readonly string LAUNCHER_EXE_NAME = "launcher.exe";
        internal static readonly string PRODUCT_ICON_PNG_FILENAME  = "product-icon.png";
        internal static readonly string BIN_FOLDER_NAME = "bin";
        internal static readonly string UPDATE_FOLDER_NAME = "update";
        internal static readonly string SCRIPTS_FOLDER_NAME = "scripts";        

        #endregion Define

        #region Member

        private LauncherConfigFile launcherConfig;
        private readonly object thisLock = new object();

        #endregion Member

        /// <summary>
        /// Every path property reads CompanyName and ProductFolder from this configuration at the
        /// moment it is asked for.
        /// </summary>
        public FileSystemManager(LauncherConfigFile launcherConfig)
        {
            this.launcherConfig = launcherConfig;
        }

        #region User Download Folder

        public string LocalUserDownloadsFolder
        {
            get
            {
                try
                {
                    // If the native known-folder lookup throws, the user's desktop folder is
                    // returned instead, so callers get a path rather than an exception.
                    NativeMethods.SHGetKnownFolderPath(NativeMethods.DownloadsFolderID, 0, IntPtr.Zero, out string downloadFolderPath);
                    return downloadFolderPath;
                }
                catch
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                }
            }
        }

        #endregion User Download Folder

        #region LocalProgramData

        private string localProgramDataBaseFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData); }
        }

        /// <summary>
        /// Machine-wide data goes under CommonApplicationData, for example
        /// ProgramData\&lt;CompanyName&gt;\&lt;ProductFolder&gt;. The users file and the product
        /// icon live here rather than in a per-user folder.
        /// </summary>
        public string LocalProgramDataCompanyFolder
        {
            get { return Path.Combine(localProgramDataBaseFolder, launcherConfig.CompanyName); }
        }

        public string LocalProgramDataFolder
        {
            get { return Path.Combine(LocalProgramDataCompanyFolder, launcherConfig.ProductFolder); }
        }

        public bool LocalProgramDataFolderExists
        {
            get { return Directory.Exists(LocalProgramDataFolder); }
        }

        public string LocalUsersFilename
        {
            // The name is ProductFolder joined directly to LocalUsersFile.FILENAME with no
            // separator, so each product under the same company folder gets its own users file.
            get { return Path.Combine(LocalProgramDataFolder, launcherConfig.ProductFolder + LocalUsersFile.FILENAME); }
        }

        public string LocalProductIconPngFilename
        {
            get { return Path.Combine(LocalProgramDataFolder, PRODUCT_ICON_PNG_FILENAME); }
        }
        #endregion LocalProgramData

        #region RoamingAppData

        private string localRoamingBaseFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); }
        }

        /// <summary>
        /// Per-user roaming data, touched here only when cleanup is asked to delete it.
        /// </summary>
        public string RoamingCompanyFolder
        {
            get { return Path.Combine(localRoamingBaseFolder, launcherConfig.CompanyName); }
        }

        public string RoamingAppFolder
        {
            get { return Path.Combine(RoamingCompanyFolder, launcherConfig.ProductFolder); }
        }
        #endregion RoamingAppData

        #region LocalAppData

        private string localBaseFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); }
        }

        public string LocalCompanyFolder
        {
            get { return Path.Combine(localBaseFolder, launcherConfig.CompanyName); }
        }

        /// <summary>
        /// Per-user local install root; it holds bin with the executables, the update folder, patch
        /// zip files, and the config, log and patch info files.
        /// </summary>
        public string LocalAppFolder
        {
            get { return Path.Combine(LocalCompanyFolder, launcherConfig.ProductFolder); }
        }       

        public string LocalAppBinFolder
        {
            get { return Path.Combine(LocalAppFolder, BIN_FOLDER_NAME); }
        }

        public string LocalAppUpdateFolder
        {
            get { return Path.Combine(LocalAppFolder, UPDATE_FOLDER_NAME); }
        }

        /// <summary>
        /// Executable names are resolved inside bin only, e.g. "launcher.exe" becomes
        /// &lt;LocalAppFolder&gt;\bin\launcher.exe.
        /// </summary>
        public string FullExeNameToLaunch(string exeName)
        {
            return Path.Combine(LocalAppBinFolder, exeName);
        }

        #endregion LocalAppData

        public bool LocalAppFolderExists
        {
            get { return Directory.Exists(LocalAppFolder); }
        }

        public bool LocalExeToLaunchExists(string exeName)
        {
            return Directory.Exists(LocalAppBinFolder) && File.Exists(FullExeNameToLaunch(exeName));
        }

        #region Files
        /// <summary>
        /// The config and log names carry the ProductFolder prefix like the users file; the patch
        /// info file below uses the bare FILENAME.
        /// </summary>
        public string LocalConfigFilename
        {
            get { return Path.Combine(LocalAppFolder, launcherConfig.ProductFolder + LocalConfigFile.FILENAME); }
        }

        public string LocalLogFilename
        {
            get { return Path.Combine(LocalAppFolder, launcherConfig.ProductFolder + LogSystem.FILENAME); }
        }

        public string LocalPatchInfoFilename
        {
            get { return Path.Combine(LocalAppFolder, LocalPatchInfoFile.FILENAME); }
        }

        #endregion Files

        #region Scripts

        /// <summary>
        /// Scripts live inside bin, so deleting the bin folder during cleanup also removes them.
        /// </summary>
        public string BinScriptingFolder
        {
            get { return Path.Combine(LocalAppBinFolder, SCRIPTS_FOLDER_NAME); }
        }

        public string InstallScriptFilename
        {
            get { return Path.Combine(BinScriptingFolder, ScriptRunner.INSTALL_SCRIPT_NAME);  }
        }

        public string UninstallScriptFilename
        {
            get { return Path.Combine(BinScriptingFolder, ScriptRunner.UNINSTALL_SCRIPT_NAME); }
        }

        public bool InstallScriptExists
        {
            get { return File.Exists(InstallScriptFilename); }
        }

        public bool UninstallScriptExists
        {
            get { return File.Exists(UninstallScriptFilename); }
        }

        #endregion Scripts

        public string GetInstalledLocalVersion(string exeName)
        {
            string installedLocalVersion = "";
            if (LocalExeToLaunchExists(exeName))
            {
                try
                {
                    Log.Info("Analyzing Version information in currently installed executable.");
                    string[] version = FileVersionInfo.GetVersionInfo(FullExeNameToLaunch(exeName)).ProductVersion.Split('.');
                    if (version.Length >= 3)
                    {
                        installedLocalVersion = version[0] + "." + version[1] + "." + version[2];
                    }
                }
                catch (Exception ex)
                {                
                    Log.Error("Could not determine executable version.", ex);
                    installedLocalVersion = "";
                }
            }

            return installedLocalVersion;
        }

        /// <summary>
        /// True when the company folder has any subfolder at all; this product's own folder counts
        /// if it exists.
        /// </summary>
        public bool OtherProductsInstalledLocal
        {
            get
            {
                return Directory.Exists(LocalCompanyFolder) && Directory.GetDirectories(LocalCompanyFolder).Length > 0;
            }
        }

        public bool OtherProductsInstalledRoaming
        {
            get
            {
                return Directory.Exists(RoamingCompanyFolder) && Directory.GetDirectories(RoamingCompanyFolder).Length > 0;
            }
        }

        private void CreateFolder(string targetFolder)
        {
            if (!Directory.Exists(targetFolder))
            {
                Directory.CreateDirectory(targetFolder);
            }
        }

        /// <summary>
        /// Creates the company folder and then the product folder under LocalApplicationData, then
        /// the same pair under CommonApplicationData. Returns true only when both product folders
        /// exist afterwards. Any exception returns false and may leave folders created earlier in
        /// place.
        /// </summary>
        public bool CreateLocalAppFolders()
        {
            try
            {
                string path = Path.Combine(localBaseFolder, launcherConfig.CompanyName);
                CreateFolder(path);

                path = Path.Combine(path, launcherConfig.ProductFolder);
                CreateFolder(path);

                // This is captured before path is reused for the ProgramData branch.
                bool appDataFoldersCreated = Directory.Exists(path);
                
                path = Path.Combine(localProgramDataBaseFolder, launcherConfig.CompanyName);
                CreateFolder(path);

                path = Path.Combine(path, launcherConfig.ProductFolder);
                CreateFolder(path);

                return appDataFoldersCreated && Directory.Exists(path);
            }
            catch
            {
                return false;
            }
        }

        #region File access

        /// <summary>
        /// The lock keeps saves through this instance from writing at the same time. LocationOnDisk
        /// is set only after serialization succeeds. On failure the error is logged and swallowed,
        /// unless throwOnError is true, in which case the original exception is rethrown.
        /// </summary>
        public void SaveLocalConfig(LocalConfigFile local, bool throwOnError = false)
        {
            lock (thisLock)
            {
                try
                {
                    XmlHelper.SerializeToFile(LocalConfigFilename, local);
                    local.LocationOnDisk = LocalConfigFilename;
                }
                catch (Exception ex)
                {
                    Log.Error("Exception caught saving local configuration file.", ex);
                    if (throwOnError)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as SaveLocalConfig but writes to the users file in ProgramData.
        /// </summary>
        public void SaveLocalUsers(LocalUsersFile users, bool throwOnError = false)
        {
            lock (thisLock)
            {
                try
                {
                    XmlHelper.SerializeToFile(LocalUsersFilename, users);
                    users.LocationOnDisk = LocalUsersFilename;
                }
                catch (Exception ex)
                {
                    Log.Error("Exception caught saving local users file.", ex);
                    if (throwOnError)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the update event data in a LocalPatchInfoFile before writing; no location is
        /// recorded on the argument.
        /// </summary>
        public void SaveLocalPatchInfo(UpdateInformationEventArgs patchInfo, bool throwOnError = false)
        {
            lock (thisLock)
            {
                try
                {
                    XmlHelper.SerializeToFile(LocalPatchInfoFilename, new LocalPatchInfoFile(patchInfo));
                }
                catch (Exception ex)
                {
                    Log.Error("Exception caught saving local patch info file.", ex);
                    if (throwOnError)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Steps run in a fixed order: the roaming folder (optional), zip files in LocalAppFolder
        /// (always), the leftover update folder (always), the local config (optional) and the bin
        /// folder (optional). A failed delete sets purgeWasIncomplete and the method moves on. An
        /// exception outside the inner tries, such as LocalAppFolder not existing when its zip
        /// files are listed, skips every later step. Returns true only when nothing failed.
        /// </summary>
        public bool CleanupLocalFolders(bool silentMode, IProcessManager processManager = null, bool deleteBinFolder = false, bool deleteLocalConfig = false, bool deleteRoamingFolder = false, string userProfile = "")
        {
            Log.Info("Cleaning up local directories.");
            bool purgeWasIncomplete = false;
            try
            {
                // With an empty userProfile the paths stay as they are; otherwise each one is
                // rewritten into that profile before it is checked or deleted.
                string targetPath = AdaptPathForUserProfile(RoamingAppFolder, userProfile);

                if (deleteRoamingFolder && Directory.Exists(targetPath))
                {
                    Log.Info("Deleting user roaming folder.");
                    try
                    {
                        Directory.Delete(targetPath, true);
                    }
                    catch
                    {
                        Log.Warn("Failed to delete \"" + targetPath + "\".");
                        purgeWasIncomplete = true;
                    }
                }

                targetPath = AdaptPathForUserProfile(LocalAppFolder, userProfile);

                //Delete *.zip
                string[] zipFilesToDelete = Directory.GetFiles(targetPath, "*.zip");

                // Zip deletion has no flag and runs on every call.
                if (zipFilesToDelete.Length > 0)
                {
                    Log.Info("Deleting patch zip files.");
                }

                foreach (string zipFile in zipFilesToDelete)
                {
                    try
                    {
                        File.Delete(zipFile);
                    }
                    catch
                    {
                        Log.Warn("Failed to delete \"" + zipFile + "\".");
                        purgeWasIncomplete = true;
                    }                    
                }

                // The update folder is also removed unconditionally whenever it is found.
                targetPath = AdaptPathForUserProfile(LocalAppUpdateFolder, userProfile);

                //Delete update folder (should have been deleted already after patching. This is a failsave in case patching or clean up after patching did not work.)
                if (Directory.Exists(targetPath))
                {
                    Log.Info("Deleting orphaned patch update folder.");
                    try
                    {
                        Directory.Delete(targetPath, true);
                    }
                    catch
                    {
                        Log.Warn("Failed to delete \"" + targetPath + "\".");
                        purgeWasIncomplete = true;
                    }
                }

                targetPath = AdaptPathForUserProfile(LocalConfigFilename, userProfile);

                //Delete local config
                if (deleteLocalConfig && File.Exists(targetPath))
                {
                    try
                    {
                        Log.Info("Deleting local configuration.");
                        File.Delete(targetPath);
                    }
                    catch
                    {
                        Log.Warn("Failed to delete \"" + targetPath + "\".");
                        purgeWasIncomplete = true;
                    }
                }

                targetPath = AdaptPathForUserProfile(LocalAppBinFolder, userProfile);

                // The null-conditional comparison works as follows. With no processManager it
                // gives null, and null != false is true, so the bin folder is deleted without
                // waiting. A manager returning true also proceeds; only false blocks deletion.
                if (deleteBinFolder && Directory.Exists(targetPath))
                {
                    //Delete local bin folder (contains executables that may be running)
                    if (processManager?.WaitForProcessQuit(silentMode) != false)
                    {
                        try
                        {
                            Log.Info("Deleting app bin folder.");
                            Directory.Delete(targetPath, true);
                        }
                        catch
                        {
                            Log.Warn("Failed to delete \"" + targetPath + "\".");
                            purgeWasIncomplete = true;
                        }
                    }
                    else
                    {
                        Log.Warn("Can not delete local bin folder. A process is still running.");
                        purgeWasIncomplete = true;
                    }
                }
            }
            catch
            {
                Log.Warn("Failed enumerating files for cleanup.");
                purgeWasIncomplete = true;
            }

            if (purgeWasIncomplete)
            {
                Log.Error("At least one file/directory could not be cleaned up before app start.");
            }

            return !purgeWasIncomplete;
        }

        /// <summary>
        /// Swaps the segment \&lt;App.User.Name&gt;\ for \&lt;userprofile&gt;\ using case-sensitive
        /// replacement. For example, C:\Users\current\AppData becomes C:\Users\other\AppData when
        /// userprofile is "other". A path without that exact segment comes back unchanged.
        /// </summary>
        private string AdaptPathForUserProfile(string path, string userprofile)
        {
            if (userprofile == "")
            {
                return path;
            }
            else
            {
                return path.Replace(@"\" + App.User.Name + @"\", @"\" + userprofile + @"\");
            }
        }

        #endregion File access

        /// <summary>
        /// Reads the whole log file as text; if it is missing or cannot be read, the fixed message
        /// is returned instead of throwing.
        /// </summary>
        public string GetLogfileContent()
        {
            string logFile = "Logfile not readable or does not exist.";

            try
            {
                if (File.Exists(LocalLogFilename))
                {
                    logFile = File.ReadAllText(LocalLogFilename);
                }
            }
            catch
            {
            }

            return logFile;
        }
    }
}
