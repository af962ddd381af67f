/*
 * Runs a launcher's install, update, uninstall and launch cycle from command-line flags. The
 * constructor turns the flags into mode properties and starts logging. CheckForUpdates then runs
 * UpdateCheckThread in parallel, which loads the local config and users files, may fetch the
 * remote version file and compare versions, and may download, unzip, hash-check and move a patch
 * into the bin folder before LaunchCurrentVersion starts the installed executable. The steps share
 * the local config, remote config, patch-notes and mode fields, and they report back only through
 * the UpdateCheckStarted, UpdateProgress, UpdateCheckFinished and ProductIconReceived events. Most
 * paths end by raising UpdateCheckFinished, either through LaunchCurrentVersion or through
 * FailFatal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Velrovo.Platform.Logging;
using Velrovo.Platform.SelfUpdate.ConfigFiles;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.SelfUpdate
{
    /// <summary>
    /// Owns a FileSystemManager, a HashChecker and a process manager for one run; disposing it
    /// disposes the process manager and shuts down the log system, so it belongs at the very end of
    /// the run.
    /// </summary>
    public class AppInstaller : IDisposable
    {
        /// <summary>
        /// Compared with the lowercased current user name, so the "system" account is not added to
        /// the local users list.
        /// </summary>
        private static readonly string SYSTEM_USER_NAME = "system";
        /// <summary>
        /// The flag constants are lowercase and are matched against lowercased arguments, so flag
        /// matching ignores case, e.g. "--Silent" still turns on silent mode.
        /// </summary>
        internal static readonly string ARG_APPLY_UPDATE = "--applyupdate";
        internal static readonly string ARG_FIRST_INSTALL = "--install";
        internal static readonly string ARG_POST_INSTALL = "--postinstall";
        internal static readonly string ARG_UNINSTALL = "--uninstall";
        internal static readonly string ARG_KEEP_ROAMING = "--keeproaming";
        internal static readonly string ARG_SILENT_MODE = "--silent";

        /// <summary>
        /// Used by ArgsToForward to remove launcher flags; every other argument is passed to the
        /// launched app, e.g. {"--silent", "-x"} forwards only "-x".
        /// </summary>
        private static List<string> KNOWN_ARGUMENTS = new List<string>() { ARG_APPLY_UPDATE, ARG_FIRST_INSTALL, ARG_POST_INSTALL, ARG_UNINSTALL, ARG_KEEP_ROAMING, ARG_SILENT_MODE };

        private FileSystemManager fm;
        private LauncherConfigFile launcherConfig;
        private LocalConfigFile localConfig;
        private LocalUsersFile localUsers;
        private RemoteVersionFile remoteConfig;
        private HashChecker hashChecker;
        private IProcessManager processManager;
        /// <summary>
        /// The original arguments keep their casing for forwarding, while argsLower is used only
        /// for mode detection.
        /// </summary>
        private string[] args;
        private List<string> argsLower;
        /// <summary>
        /// True unless --keeproaming is given; it is handed to AppUninstaller.UninstallMe in
        /// uninstall mode.
        /// </summary>
        private bool ShallRemoveRoamingFolder;
        /// <summary>
        /// Stays null until a WhatsNewReader callback stores its result; LookupPatchNotes returns
        /// early once it is set, and WaitForPatchNotes polls it.
        /// </summary>
        private PatchNotesInfo patchNotes;

        /// <summary>
        /// Evaluated lazily, so each enumeration filters args again; original casing is kept and
        /// only the comparison is lowercased.
        /// </summary>
        private IEnumerable<string> ArgsToForward
        {
            get
            {
                return args.Where(s => !KNOWN_ARGUMENTS.Contains(s.ToLower()));
            }
        }


        /// <summary>
        /// Starts as true and is reset by ReadLocalConfigFile, which sets it to whether the local
        /// config file was missing.
        /// </summary>
        public bool IsFirstRun { get; private set; } = true;

        public string LocalVersion { get; private set; } = "";

        /// <summary>
        /// Comes from VersionComparer after a server check, or from the local patch info file in
        /// apply-update mode.
        /// </summary>
        public string LatestPossibleVersion { get; private set; } = "";

        /// <summary>
        /// args is enumerated directly, so it must not be null; launcherConfig is validated first,
        /// before any field depends on it.
        /// </summary>
        public AppInstaller(LauncherConfigFile launcherConfig, string[] args)
        {
            Validate.IsNotNull("launcherConfig", launcherConfig);

            this.args = args;
            this.argsLower = new List<string>();
            foreach (string s in args)
            {
                this.argsLower.Add(s.ToLower());
            }

            this.hashChecker = new HashChecker();
            // Hash verification progress is passed on as UpdateProgress, so the UI can show
            // verification the same way as download progress.
            this.hashChecker.HashProgress += (se, ev) => OnUpdateProgress(ev);

            this.processManager = Factory.CreateProcessManager();

            fm = new FileSystemManager(launcherConfig);

            this.IsInstallMode = this.argsLower.Contains(ARG_FIRST_INSTALL);
            this.IsPostInstallMode = this.argsLower.Contains(ARG_POST_INSTALL);
            this.IsApplyUpdateMode = this.argsLower.Contains(ARG_APPLY_UPDATE);
            this.IsUninstallMode = this.argsLower.Contains(ARG_UNINSTALL);
            this.IsSilentMode = this.argsLower.Contains(ARG_SILENT_MODE);

            // Roaming data is removed by default; only the explicit --keeproaming flag keeps it.
            ShallRemoveRoamingFolder = !this.argsLower.Contains(ARG_KEEP_ROAMING);

            // Uninstall and post-install runs skip this step, so they do not create the local app
            // folders or start file logging here; other runs start logging only if folder creation
            // succeeds.
            if (!IsUninstallMode && !IsPostInstallMode && fm.CreateLocalAppFolders())
            {
                LogSystem.Initialize(fm.LocalLogFilename);
            }


            // Only the first matching mode is named, in the order install, apply update,
            // uninstall; e.g. "--install --uninstall" logs " in install mode".
            string modeSuffix = "";
            if (IsInstallMode)
            {
                modeSuffix = " in install mode";
            }
            else if (IsApplyUpdateMode)
            {
                modeSuffix = " in apply update mode";
            }
            else if (IsUninstallMode)
            {
                modeSuffix = " in uninstall mode";
            }
            // "(silent)" is appended only when a mode was named, so a plain "--silent" run logs
            // just "starting.".
            if (modeSuffix != "" && IsSilentMode)
            {
                modeSuffix += " (silent)";
            }
            Log.Info(GetType().Name + " starting" + modeSuffix + ".");
            // Stored last; the MSI properties below read this field and fall back to "" if it were
            // null.
            this.launcherConfig = launcherConfig;
        }

        public bool IsInstallMode { get; private set; }

        public bool IsPostInstallMode { get; private set; }

        public bool IsApplyUpdateMode { get; private set; }

        public bool IsUninstallMode { get; private set; }

        public bool IsSilentMode { get; private set; }

        /// <summary>
        /// When true, a non-silent launch shows the missed-MSI dialog before the app is started.
        /// </summary>
        public bool UserMissedMsiUpdate { get; private set; }

        public string MsiFileName
        {
            get
            {
                return this.launcherConfig?.MsiFileName ?? "";
            }
        }

        public string MsiFullDownloadLink
        {
            get
            {
                return this.launcherConfig?.MsiFullDownloadFilename ?? "";
            }
        }

        /// <summary>
        /// Delivers any cached icon synchronously, then returns at once while UpdateCheckThread
        /// runs in parallel; the outcome arrives later through UpdateCheckFinished. ApplyUpdate
        /// calls this again to restart a full check.
        /// </summary>
        public void CheckForUpdates(bool forceReinstall = false)
        {
            TryToDeliverLocalProductIconPng();
            Delayed.RunParallel<bool>((bool p) => UpdateCheckThread(p), forceReinstall);
        }

        /// <summary>
        /// Raises ProductIconReceived only if a cached PNG exists and loads; every failure is
        /// swallowed, because the icon is cosmetic.
        /// </summary>
        private void TryToDeliverLocalProductIconPng()
        {
            try
            {
                if (File.Exists(this.fm.LocalProductIconPngFilename))
                {
                    var img = Image.FromFile(this.fm.LocalProductIconPngFilename);
                    if (img != null)
                    {
                        OnProductIconReceived(new ItemEventArgs<Image>(img));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Deletes the cached icon first, so a File.Exists check after completion shows whether
        /// this download produced the file. With the default "" (length 0), the installed UI
        /// culture is used, e.g. "fr" gives PatchNotesSource + "fr/img/" + the icon name. If that
        /// leaves no file, one retry runs with "de", and that retry does not retry again.
        /// remoteConfig must already be set, as it is when ProcessRemoteFile calls this.
        /// </summary>
        private void DownloadProductIconPng(string languageToUse = "")
        {
            try
            {
                if (this.fm.CreateLocalAppFolders())
                {
                    if (File.Exists(this.fm.LocalProductIconPngFilename))
                    {
                        File.Delete(this.fm.LocalProductIconPngFilename);
                    }

                    WebClient wc = new WebClient();
                    // The completion handler is attached before DownloadFileAsync starts, so
                    // completion cannot be missed; it disposes the client and then tries to
                    // deliver the new icon.
                    wc.DownloadFileCompleted += (se, ev) =>
                    {
                        wc.Dispose();
                        TryToDeliverLocalProductIconPng();
                        if (languageToUse != "de" && !File.Exists(this.fm.LocalProductIconPngFilename))
                        {
                            DownloadProductIconPng("de");   // retry with 'de'
                        }
                    };
                    var lang = (languageToUse?.Length ?? 2) == 2 ? languageToUse : CultureInfo.InstalledUICulture.TwoLetterISOLanguageName.ToLower();
                    var url = remoteConfig.PatchNotesSource + lang + "/img/" + FileSystemManager.PRODUCT_ICON_PNG_FILENAME;
                    wc.DownloadFileAsync(new Uri(url), this.fm.LocalProductIconPngFilename);
                }
            }
            catch { }
        }



        /// <summary>
        /// These events are raised from the update-check and launch code that runs through
        /// Delayed.RunParallel, so UI subscribers may be called off the UI thread.
        /// </summary>
        public event EventHandler UpdateCheckStarted;
        protected virtual void OnUpdateCheckStarted(EventArgs e)
        {
            UpdateCheckStarted?.Invoke(this, e);
        }

        public event UpdateCheckFinishedEventHandler UpdateCheckFinished;
        protected virtual void OnUpdateCheckFinished(UpdateCheckFinishedEventArgs e)
        {
            UpdateCheckFinished?.Invoke(this, e);
        }

        /// <summary>
        /// Also carries the Cancel flag back from subscribers during a download; see the
        /// LongRunningProgress handler in UpdateCheckThread.
        /// </summary>
        public event UpdateProgressEventHandler UpdateProgress;
        protected virtual void OnUpdateProgress(UpdateProgressEventArgs e)
        {
            UpdateProgress?.Invoke(this, e);
        }

        public event ItemEventHandler<Image> ProductIconReceived;
        protected virtual void OnProductIconReceived(ItemEventArgs<Image> e)
        {
            ProductIconReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Serialises process-manager initialisation with Dispose, so the manager is not disposed
        /// while it is being connected.
        /// </summary>
        private readonly object thisLock = new();
        /// <summary>
        /// Entry point of one check. Both local files must load; then the process manager is
        /// connected and the code branches into post-install, uninstall, apply-update, forced
        /// reinstall, or the regular server check.
        /// </summary>
        private void UpdateCheckThread(bool forceReinstall)
        {
            try
            {
                // If either reader fails, it has already raised UpdateCheckFinished through
                // FailFatal, so nothing more happens here.
                if (
                    this.ReadLocalConfigFile() &&
                    this.ReadLocalUsersFile()
                )
                {
                    this.InitializeProcessManager();
                    // Clears hash-check state left by an earlier check, because ApplyUpdate can
                    // start CheckForUpdates again on the same instance.
                    this.hashChecker.Reset();

                    // Shows the welcome page only when the single forwarded argument starts with
                    // "http", as LaunchCurrentVersion passes it after an install; otherwise it
                    // returns without raising any event.
                    if (this.IsPostInstallMode)
                    {
                        if (this.ArgsToForward.Count() == 1 && this.ArgsToForward.First().StartsWith("http"))
                        {
                            var pni = new PatchNotesInfo()
                            {
                                Version = this.fm.GetInstalledLocalVersion(this.localConfig.ExeName),
                                WelcomePageAvailable = true,
                                WelcomePageUrl = this.ArgsToForward.First()
                            };
                            OnUpdateProgress(new UpdateProgressEventArgs(UpdateProgressState.DisplayPatchnotes, -1, false, pni));
                            OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(UpdateCheckResult.Success));
                        }
                        return;
                    }

                    // keep track of all logged in users
                    if (!this.IsInstallMode)
                    {
                        // The name is lowercased before the lookup, so one user differing only in
                        // case is stored once; the file is saved only when a new name is added.
                        var user = Velrovo.Platform.Toolbox.App.User.Name.ToLower();
                        if (user != SYSTEM_USER_NAME && !this.localUsers.LocalUsers.Contains(user))
                        {
                            this.localUsers.LocalUsers.Add(user);
                            this.fm.SaveLocalUsers(this.localUsers, false);
                        }
                    }

                    // The uninstaller reports back asynchronously; its result becomes
                    // UninstallSuccess or UninstallFailed on UpdateCheckFinished, and it receives
                    // the collected user list and the roaming-folder choice.
                    if (this.IsUninstallMode)
                    {
                        OnUpdateProgress(new UpdateProgressEventArgs(UpdateProgressState.UninstallingApp, -1, false));

                        var u = new AppUninstaller(this.launcherConfig, this.localUsers.LocalUsers, this.IsSilentMode, this.localConfig.ExeName);
                        u.UninstallCompleted += (se, ev) =>
                        {
                            var s = $"Uninstall finished with result \"{ev.Result}\".";
                            if (ev.Result == UninstallResult.Success)
                            {
                                Log.Info(s);
                                OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(UpdateCheckResult.UninstallSuccess));
                            }
                            else
                            {
                                Log.Error(s);
                                OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(UpdateCheckResult.UninstallFailed));
                            }
                        };
                        u.UninstallMe(this.processManager, this.ShallRemoveRoamingFolder);
                        return;
                    }

                    // Raised only on the apply-update, forced-reinstall and regular paths;
                    // post-install and uninstall runs return before this point.
                    OnUpdateCheckStarted(EventArgs.Empty);
                    if (this.IsApplyUpdateMode)
                    {
                        // A prepared update is applied only if its update folder or its patch info
                        // file exists; if neither exists, apply-update mode falls through to the
                        // regular check below.
                        if (Directory.Exists(this.fm.LocalAppUpdateFolder) || File.Exists(this.fm.LocalPatchInfoFilename))
                        {
                            this.ReadLocalPatchInfoFile();
                            // ApplyUpdate runs only after the app's processes have quit, and false
                            // marks the update as prepared earlier rather than just downloaded.
                            if (this.processManager.WaitForProcessQuit(this.IsSilentMode))
                            {
                                this.ApplyUpdate(false);
                            }
                            return;
                        }
                    }

                    // Cleans up only after the running app has quit; after a successful cleanup
                    // the regular check continues, and a missing bin folder also makes it contact
                    // the server.
                    if (forceReinstall)
                    {
                        if (this.processManager.WaitForProcessQuit(this.IsSilentMode))
                        {
                            if (!this.fm.CleanupLocalFolders(this.IsSilentMode, this.processManager, true, true))
                            {
                                FailFatal("Failed to perform cleanup of local installation.");
                                return;
                            }
                            else
                            {
                                // continue with regular check further below
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                    // Download remote version file only if user wants to
                    // Otherwise just launch
                    if (this.localConfig.CheckForUpdatesOnStartup || this.IsFirstRun || !Directory.Exists(this.fm.LocalAppBinFolder))
                    {
                        OnUpdateProgress(new UpdateProgressEventArgs(UpdateProgressState.ContactingUpdateServer, -1, false));
                        Log.Info("Contacting update server at \"" + this.launcherConfig.DownloadSource + "\".");

                        var d = Factory.CreateDownloadManager(this.launcherConfig);
                        // If the factory returns no download manager, the installed version is
                        // launched without contacting the server.
                        if (d != null)
                        {
                            // A cancel coming from the download manager ends the check as Aborted.
                            // Otherwise progress is mirrored, and Cancel is copied both ways, so a
                            // subscriber that sets Cancel on the UpdateProgress args stops the
                            // download.
                            d.LongRunningProgress += (se, ev) =>
                            {
                                if (ev.Cancel)
                                {
                                    Log.Warn("User cancelled download/unzip process.");
                                    OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(UpdateCheckResult.Aborted));
                                }
                                else
                                {
                                    var uev = new UpdateProgressEventArgs(UpdateProgressState.DownloadingUpdate, ev.PercentComplete, true);
                                    uev.Cancel = ev.Cancel;
                                    OnUpdateProgress(uev);
                                    ev.Cancel = uev.Cancel; // allow user to cancel from inside event handler
                                }
                            };
                            this.DownloadRemoteFile(d);
                        }
                        else
                        {
                            this.LaunchCurrentVersion();
                        }
                    }
                    else
                    {
                        Log.Info("Update check on startup is disabled.");
                        this.LaunchCurrentVersion();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Root level exception caught during update check.", null, null, null, e);
                OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(UpdateCheckResult.FailedWithException, e));
            }
        }

        /// <summary>
        /// A missing config file means first run: a new config records the launcher's folder and is
        /// saved at once, except in install, post-install and uninstall modes, where it stays in
        /// memory. An existing file is deserialized, and its path is kept in LocationOnDisk for
        /// later saves. Returns false only after FailFatal has reported the failure.
        /// </summary>
        private bool ReadLocalConfigFile()
        {
            Log.Info("Reading local configuration.");
            if (this.fm.LocalAppFolderExists || this.fm.CreateLocalAppFolders())
            {
                this.IsFirstRun = !File.Exists(fm.LocalConfigFilename);
                if (this.IsFirstRun)
                {
                    this.localConfig = new LocalConfigFile();
                    this.localConfig.LauncherLocation = App.Assemblies.Exe.Folder;
                    if (!this.IsInstallMode && !this.IsPostInstallMode && !this.IsUninstallMode)
                    {
                        try
                        {
                            this.fm.SaveLocalConfig(this.localConfig, true);
                        }
                        catch
                        {
                            FailFatal("Unable to create local configuration file.");
                            return false;
                        }
                    }
                }
                else
                {
                    try
                    {
                        this.localConfig = XmlHelper.DeserializeFromFile<LocalConfigFile>(this.fm.LocalConfigFilename);
                        this.localConfig.LocationOnDisk = this.fm.LocalConfigFilename;
                    }
                    catch
                    {
                        FailFatal("Unable to read local configuration file.");
                        return false;
                    }
                }
            }
            else
            {
                FailFatal("Unable to create destination folders: UserProfile.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mirrors ReadLocalConfigFile for the ProgramData users file: it creates the file when
        /// missing (except in install, post-install and uninstall modes) and otherwise deserializes
        /// it, returning false only after FailFatal.
        /// </summary>
        private bool ReadLocalUsersFile()
        {
            Log.Info("Reading local users configuration.");
            if (this.fm.LocalProgramDataFolderExists || this.fm.CreateLocalAppFolders())
            {
                if (!File.Exists(this.fm.LocalUsersFilename))
                {
                    this.localUsers = new LocalUsersFile();
                    if (!this.IsInstallMode && !this.IsPostInstallMode && !this.IsUninstallMode)
                    {
                        try
                        {
                            this.fm.SaveLocalUsers(this.localUsers, true);
                        }
                        catch
                        {
                            FailFatal("Unable to create local users file.");
                            return false;
                        }
                    }
                }
                else
                {
                    try
                    {
                        this.localUsers = XmlHelper.DeserializeFromFile<LocalUsersFile>(this.fm.LocalUsersFilename);
                        this.localUsers.LocationOnDisk = this.fm.LocalUsersFilename;
                    }
                    catch
                    {
                        FailFatal("Unable to read local users file.");
                        return false;
                    }
                }
            }
            else
            {
                FailFatal("Unable to create destination folders: ProgramData.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the MSI-missed flag and the server's latest version from a patch info file, then
        /// deletes that file so it is used once. A failed delete is only a warning; a failed read
        /// logs an error and returns false without raising UpdateCheckFinished.
        /// </summary>
        private bool ReadLocalPatchInfoFile()
        {
            Log.Info("Reading local patch info.");
            if (this.fm.LocalAppFolderExists || this.fm.CreateLocalAppFolders())
            {
                try
                {
                    var lpif = XmlHelper.DeserializeFromFile<LocalPatchInfoFile>(this.fm.LocalPatchInfoFilename);
                    this.UserMissedMsiUpdate = lpif.MsiUpdateRequired;
                    this.LatestPossibleVersion = lpif.LatestVersionOnServer;
                    try
                    {
                        File.Delete(this.fm.LocalPatchInfoFilename); // delete after read
                    }
                    catch
                    {
                        Log.Warn("Could not delete local patch info file, but installation may continue.");
                    }
                }
                catch
                {
                    Log.Error("Unable to read local patch info file.");
                    return false;
                }
            }
            else
            {
                FailFatal("Unable to create destination folders: Patch Info.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The download manager is disposed here unless ProcessRemoteFile reports that its patch
        /// download callback took over disposal. An exception while processing the version file
        /// falls back to launching the installed version.
        /// </summary>
        private void DownloadRemoteFile(IDownloadManager download)
        {
            Log.Info("Downloading remote version file.");
            download.LoadRemoteVersionFile(remote =>
            {
                bool disposalHandedOff = false;
                try
                {
                    disposalHandedOff = ProcessRemoteFile(download, remote);
                }
                catch (Exception e)
                {
                    Log.Error("Server delivered invalid version file. Launching current version.", null, null, null, e);
                    this.LaunchCurrentVersion();
                }
                finally
                {
                    if (!disposalHandedOff) download.Dispose();
                }
            });
        }

        /// <summary>
        /// Returns true only when a patch download was started, because that download's completion
        /// callback then disposes the manager.
        /// </summary>
        private bool ProcessRemoteFile(IDownloadManager download, RemoteVersionFile? remote)
        {
            bool disposalHandedOff = false;
            if (remote != null)
            {
                Log.Info("Performing version compare.");
                OnUpdateProgress(new UpdateProgressEventArgs(UpdateProgressState.PerformingVersionCompare, -1, false));

                // Stored before DownloadProductIconPng, which builds its URL from
                // PatchNotesSource.
                this.remoteConfig = remote;
                DownloadProductIconPng();
                // The server's executable name replaces the local one, so later launch, hash and
                // version lookups use it.
                this.localConfig.ExeName = this.remoteConfig.ExeName;
                if (this.IsFirstRun)
                {
                    // Only a first run takes the server's default for automatic updates; later
                    // runs keep the user's setting.
                    this.localConfig.CheckForUpdatesOnStartup = remote.DefaultAutoInstallUpdates;
                }
                if (!this.IsInstallMode && !this.IsPostInstallMode)    // many local config changes have been made. Save, but only if not first install
                {
                    this.fm.SaveLocalConfig(this.localConfig, true);
                }

                // The comparer gives the missed-MSI flag and both versions, which
                // LaunchCurrentVersion later uses for the MSI dialog and logs.
                var vc = new VersionComparer(this.localConfig, this.launcherConfig, remote);
                this.UserMissedMsiUpdate = vc.UserHasMissedMsiUpdate;
                this.LatestPossibleVersion = vc.LatestVersion;
                this.LocalVersion = vc.LocalVersion;

                if (vc.UpdateAvailable)
                {
                    Log.Info("Versions differ. Starting update process.");
                    OnUpdateProgress(new UpdateProgressEventArgs(UpdateProgressState.DownloadingUpdate, -1, false));

                    // Patch notes are fetched while the patch downloads, so they are more likely
                    // ready when LaunchCurrentVersion(true) waits for them.
                    this.LookupPatchNotes(vc.LatestVersion);

                    Log.Info($"Downloading \"{vc.PatchFilename}\".");
                    // Set before DownloadRemotePatch is called, so the finally block in
                    // DownloadRemoteFile leaves disposal to the callback below.
                    disposalHandedOff = true;
                    download.DownloadRemotePatch(vc.PatchFilename, localFile =>
                    {
                        // Read before Dispose, so the cancel state comes from the live manager.
                        bool wasCancelled = download.LongRunningProcessWasCancelled;
                        download.Dispose();

                        if (wasCancelled)
                        {
                            this.LaunchCurrentVersion();
                        }
                        else
                        {
                            this.UnzipLocalFile(localFile);
                        }
                    });
                }
                else
                {
                    // Even without an update, a first run looks up notes so a first-launch patch
                    // notes display has data.
                    if (this.IsFirstRun)
                    {
                        this.LookupPatchNotes(vc.LatestVersion);
                    }
                    Log.Info("Installation is up-to-date. Launching.");
                    this.LaunchCurrentVersion();
                }
            }
            else
            {
                // With no version file, an install that has nothing to fall back on fails, e.g. a
                // first install while offline gives InstallFailed; otherwise the installed version
                // is launched.
                if (this.IsInstallMode && (this.IsFirstRun || !this.fm.LocalExeToLaunchExists(this.localConfig.ExeName)))
                {
                    Log.Error("Installation will be aborted. Can not reach update server.");
                    OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(UpdateCheckResult.InstallFailed));
                }
                else
                {
                    Log.Warn("Did not receive a remote version file. Launching currently installed version.");
                    this.LaunchCurrentVersion();
                }
            }
            return disposalHandedOff;
        }

        /// <summary>
        /// Handlers are attached before Unzip runs. A cancel or any failure launches the installed
        /// version; only a clean unzip reaches ApplyUpdate(true).
        /// </summary>
        private void UnzipLocalFile(string localZip)
        {
            Unzipper unzip = new Unzipper(localZip, this.launcherConfig);
            unzip.Progress += (se, ev) => OnUpdateProgress(ev);
            unzip.Cancelled += (se, ev) => this.LaunchCurrentVersion();
            unzip.Completed += (se, ev) =>
            {
                if (!unzip.FileExists)
                {
                    Log.Error("Patch download failed. Launching current version.");
                    this.LaunchCurrentVersion();
                }
                else if (unzip.EncounteredError != null)
                {
                    Log.Error("Exception caught during patch unzip.", null, null, null, unzip.EncounteredError);
                    this.LaunchCurrentVersion();
                }
                else
                {
                    this.ApplyUpdate(true);
                }
            };
            unzip.Unzip();
        }

        /// <summary>
        /// Verifies the update folder, waits for the app to quit, then moves the update folder into
        /// the bin folder. justDownloaded picks the reaction to a failed hash check: a new download
        /// is dropped, while an update prepared earlier is cleaned up and the whole check restarts.
        /// </summary>
        private void ApplyUpdate(bool justDownloaded)
        {
            if (!Directory.Exists(this.fm.LocalAppUpdateFolder))
            {
                Log.Warn("Unzipped a patch file but local update folder does not exist. Maybe patch file is corrupt. Launching currently installed version.");
                this.LaunchCurrentVersion();
            }
            else
            {
                Log.Info("Applying patch.");
                try
                {
                    // Because != binds tighter than ??, enforcement is the server's
                    // HashCheckEnforced when a remote config is known; otherwise it is on only
                    // when GetHashFilename returns a non-empty name for the folder.
                    if (hashChecker.IsHashCheckOK(fm.LocalAppUpdateFolder, this.remoteConfig?.HashCheckEnforced ?? hashChecker.GetHashFilename(fm.LocalAppUpdateFolder) != "", UpdateProgressState.VerifyingUpdate))
                    {
                        OnUpdateProgress(new UpdateProgressEventArgs(UpdateProgressState.ApplyingUpdate, -1, false));
                        if (this.processManager.WaitForProcessQuit(this.IsSilentMode))
                        {
                            var count = 0;
                            var success = false;
                            // Deletes the bin folder and moves the update folder into its place,
                            // with up to 3 attempts 3 s apart; if something keeps the folder
                            // locked, that is about 9 s of waiting before AskForReinstall.
                            while (!success && count < 3)
                            {
                                try
                                {
                                    if (Directory.Exists(fm.LocalAppBinFolder))
                                    {
                                        Directory.Delete(fm.LocalAppBinFolder, true);
                                    }
                                    Directory.Move(fm.LocalAppUpdateFolder, fm.LocalAppBinFolder);
                                    success = true;
                                }
                                catch (Exception e)
                                {
                                    count++;
                                    Log.Error($"Apply patch problem: Can not move directory (try {count} of max. 3).", null, null, null, e);
                                    Thread.Sleep(3000);
                                }
                            }
                            if (success)
                            {
                                Log.Info("Patch applied.");
                                // justUpdated lets the launch proceed even after a failed last
                                // startup and makes it show patch notes.
                                this.LaunchCurrentVersion(true);
                            }
                            else
                            {
                                Log.Error("Directory is locked. Giving up.");
                                OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(UpdateCheckResult.AskForReinstall));
                            }
                        }
                    }
                    else
                    {
                        if (justDownloaded)
                        {
                            Log.Warn("Hash check of patch failed. Ignoring this patch. Launching current version.");
                            // Resets the hash checker so this rejected patch's state does not
                            // affect the bin-folder check in LaunchCurrentVersion.
                            this.hashChecker.Reset();
                            this.LaunchCurrentVersion();
                        }
                        else
                        {
                            // A bad prepared update is removed and a new full check starts on
                            // another parallel run; if cleanup fails, the run ends through
                            // FailFatal.
                            if (this.fm.CleanupLocalFolders(this.IsSilentMode))
                            {
                                Log.Error("Prepared update from background udpater is incomplete or has failures. Restarting update check.");
                                this.CheckForUpdates();
                            }
                            else
                            {
                                FailFatal("Unable to cleanup prepared update.");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Exception caught during patch apply.", null, null, null, e);
                    OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(UpdateCheckResult.FailedWithException, e));
                }
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the lookup is skipped in uninstall mode, and in
        /// install mode unless the server asks for a welcome page. Only the first stored result
        /// counts; the WhatsNewCheckDone callback fills patchNotes asynchronously.
        /// </summary>
        private void LookupPatchNotes(string serverVersion)
        {
            if (this.IsInstallMode && !(this.remoteConfig?.ShowWelcomeAfterInstall ?? false) || this.IsUninstallMode)
            {
                Log.Info("PatchNotes lookup skipped. In install or uninstall mode.");
                return;
            }
            if (this.patchNotes != null)
            {
                return;
            }
            // Dereferences remoteConfig, so it needs a remote config loaded before this point;
            // both callers set one first.
            Log.Info("Starting lookup for patch notes at " + this.remoteConfig.PatchNotesSource + ".");
            var reader = new WhatsNewReader(this.remoteConfig.PatchNotesSource, serverVersion);
            reader.WhatsNewCheckDone += (se, ev) =>
            {
                Log.Info($"Patch notes information received: available={ev.PatchNotesInfo.PatchNotesAvailable}; welcomeAvailable={ev.PatchNotesInfo.WelcomePageAvailable};");
                this.patchNotes = ev.PatchNotesInfo;
            };
            reader.LookupPatchnotes();
        }

        /// <summary>
        /// Upper limit on how long launching waits for the asynchronous patch-notes lookup.
        /// </summary>
        private readonly static int PATCHNOTES_WAIT_TIMEOUT_MILLIS = 5000;
        /// <summary>
        /// Blocks the calling thread, polling every 10 ms for up to 5000 ms, and returns either
        /// way, so callers still test patchNotes for null.
        /// </summary>
        private void WaitForPatchNotes()
        {
            DateTime waitStart = DateTime.Now;
            while (this.patchNotes == null && (DateTime.Now - waitStart).TotalMilliseconds <= PATCHNOTES_WAIT_TIMEOUT_MILLIS)
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Install mode runs the install script, cleans up, may relaunch the launcher to show a
        /// welcome page, and then reports Success. Other modes may show the missed-MSI dialog, then
        /// check the startup gate, the executable and its hashes, show patch notes if any, and
        /// start the app with the forwarded arguments.
        /// </summary>
        public void LaunchCurrentVersion(bool justUpdated = false)
        {
            Delayed.RunParallel(() =>   // not waiting for Gui to finish (results might interfere)
            {
                if (this.IsInstallMode)
                {
                    var sr = new ScriptRunner(this.launcherConfig);
                    sr.RunInstallScript();
                    this.fm.CleanupLocalFolders(this.IsSilentMode);
                    if (!this.IsSilentMode)
                    {
                        if (this.remoteConfig?.ShowWelcomeAfterInstall ?? false)
                        {
                            this.EnforcePatchNotesLookup();
                            this.WaitForPatchNotes();
                            if (this.patchNotes?.WelcomePageAvailable ?? false)
                            {
                                Log.Info("Flag ForceWelcomeAfterInstall is set. Launching welcome screen.");
                                // Starts this launcher again with --postinstall and the quoted
                                // URL; that instance's forwarded arguments are just the URL, which
                                // matches the post-install branch in UpdateCheckThread.
                                Process.Start(new ProcessStartInfo()
                                {
                                    FileName = App.Assemblies.Exe.FullPath,
                                    Arguments = AppInstaller.ARG_POST_INSTALL + " \"" + this.patchNotes.WelcomePageUrl + "\"",
                                    UseShellExecute = true
                                });
                            }
                        }
                    }
                    OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(UpdateCheckResult.Success));
                }
                else
                {
                    var doFinish = true;
                    if (!this.IsSilentMode)
                    {
                        if (this.UserMissedMsiUpdate)
                        {
                            OnUpdateProgress(new UpdateProgressEventArgs(UpdateProgressState.DisplayMsiWarning, -1, false));
                            // Only OK continues; e.g. Cancel skips cleanup and launch, yet Success
                            // is still reported because no exception was recorded.
                            doFinish = frmMissedMsiUpdate.ShowModal(this.LocalVersion, this.LatestPossibleVersion, this.launcherConfig) == DialogResult.OK;
                        }
                    }
                    Exception e = null;
                    if (doFinish)
                    {
                        try
                        {
                            this.fm.CleanupLocalFolders(this.IsSilentMode);
                            // The launch is allowed on a first run, after a successful last
                            // startup, or right after an update; otherwise the user is asked to
                            // reinstall. The non-short-circuit | evaluates both sides, which has
                            // no side effects here.
                            if ((this.IsFirstRun || this.localConfig.LastStartupOk) | justUpdated)
                            {
                                if (this.fm.LocalExeToLaunchExists(this.localConfig.ExeName))
                                {
                                    // Uses the same enforcement rule as ApplyUpdate, but against
                                    // the installed bin folder.
                                    if (hashChecker.IsHashCheckOK(fm.LocalAppBinFolder, this.remoteConfig?.HashCheckEnforced ?? hashChecker.GetHashFilename(fm.LocalAppBinFolder) != "", UpdateProgressState.VerifyingInstallation))
                                    {
                                        // In apply-update mode no server contact may have
                                        // happened, so the lookup first fetches a remote config if
                                        // there is none.
                                        if (this.IsApplyUpdateMode)
                                        {
                                            this.EnforcePatchNotesLookup();
                                        }
                                        // First DisplayPatchnotes is raised without data so the UI
                                        // can get ready; a second one carries the notes if they
                                        // arrive within the wait limit.
                                        if ((this.IsFirstRun && !(this.remoteConfig?.ShowWelcomeAfterInstall ?? false)) || justUpdated)
                                        {
                                            OnUpdateProgress(new UpdateProgressEventArgs(UpdateProgressState.DisplayPatchnotes, -1, false));
                                            this.WaitForPatchNotes();
                                            if (this.patchNotes?.PatchNotesAvailable ?? false)
                                            {
                                                OnUpdateProgress(new UpdateProgressEventArgs(UpdateProgressState.DisplayPatchnotes, -1, false, this.patchNotes));
                                            }
                                        }
                                        OnUpdateProgress(new UpdateProgressEventArgs(UpdateProgressState.LaunchingApplication, -1, false));
                                        // Refreshed from the installed executable, so LocalVersion
                                        // shows what is actually launched after an update.
                                        this.LocalVersion = this.fm.GetInstalledLocalVersion(this.localConfig.ExeName);
                                        var proc = Process.Start(new ProcessStartInfo()
                                        {
                                            FileName = this.fm.FullExeNameToLaunch(this.localConfig.ExeName),
                                            Arguments = this.FlattenCommandlineArgs(),
                                            UseShellExecute = true
                                        });
                                        Log.Info($"App process started: processId={proc.Id};");
                                    }
                                    else
                                    {
                                        Log.Warn("Hash check failed. Asking user to re-install the app.");
                                        OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(UpdateCheckResult.FailedHashCheck));
                                        return;
                                    }
                                }
                                else
                                {
                                    // Chooses a message that names the missing executable when a
                                    // local config exists; the recorded exception turns the final
                                    // result into FailedWithException.
                                    var s = this.localConfig == null ? "App not launchable. No local config exists." : "App not launchable. \"" + this.fm.FullExeNameToLaunch(this.localConfig.ExeName) + "\" to launch does not exist.";
                                    Log.Error(s);
                                    e = new Exception(s);
                                }
                            }
                            else
                            {
                                Log.Warn("Last startup failed. Asking user to re-install the app.");
                                OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(UpdateCheckResult.AskForReinstall));
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Exception caught during app launch.", null, null, null, ex);
                            e = ex;
                        }
                    }
                    // Success unless an exception was recorded; the early returns above have
                    // already raised their own result.
                    OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(e == null ? UpdateCheckResult.Success : UpdateCheckResult.FailedWithException, e));
                }
            });
        }

        /// <summary>
        /// Without a remote config, the version file is fetched first and the lookup runs in its
        /// callback. Both paths look up notes for the installed version, not the server version.
        /// </summary>
        private void EnforcePatchNotesLookup()
        {
            if (this.remoteConfig == null) // retrieve from server
            {
                IDownloadManager? dm = Factory.CreateDownloadManager(this.launcherConfig);
                dm.LoadRemoteVersionFile(remote =>
                {
                    if (remote != null)
                    {
                        this.remoteConfig = remote;
                        this.LookupPatchNotes(this.fm.GetInstalledLocalVersion(this.localConfig.ExeName));
                    }
                });
            }
            else
            {
                this.LookupPatchNotes(this.fm.GetInstalledLocalVersion(this.localConfig.ExeName));
            }
        }

        /// <summary>
        /// Wraps each forwarded argument in quotes using Windows command-line escaping. Backslashes
        /// before a quote are doubled and the quote is escaped, e.g. a"b becomes "a\"b". Trailing
        /// backslashes are doubled so they do not escape the closing quote, e.g. C:\dir\ becomes
        /// "C:\dir\\". Returns "" when there are no arguments or when every argument is a launcher
        /// flag.
        /// </summary>
        private string FlattenCommandlineArgs()
        {
            var result = "";
            if (this.args != null && this.args.Length > 0)
            {
                var joined = new StringBuilder();
                foreach (var s in this.ArgsToForward)
                {
                    if (joined.Length > 0)
                    {
                        joined.Append(' ');
                    }
                    var escaped = Regex.Replace(Regex.Replace(s, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1");
                    joined.Append($"\"{escaped}\"");
                }
                result = joined.ToString();
            }
            return result;
        }

        /// <summary>
        /// Connects to the bin folder using the server's executable name when known, otherwise the
        /// local one; on a first check remoteConfig is still null. The wait-loop and abort events
        /// become WaitingForProcessExit progress and an Aborted result.
        /// </summary>
        private void InitializeProcessManager()
        {
            lock (this.thisLock)
            {
                this.processManager.Connect(fm.LocalAppBinFolder, this.remoteConfig?.ExeName ?? this.localConfig.ExeName);
                this.processManager.EnterWaitLoop += (se, ev) =>
                {
                    OnUpdateProgress(new UpdateProgressEventArgs(UpdateProgressState.WaitingForProcessExit, -1, true));
                };
                this.processManager.Aborted += (se, ev) =>
                {
                    OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(UpdateCheckResult.Aborted));
                };
            }
        }

        /// <summary>
        /// Passes straight through to the process manager, so the UI can end app processes that
        /// block an update.
        /// </summary>
        public bool TryToKillAppProcesses()
        {
            return processManager.TryToKillAppProcesses();
        }

        /// <summary>
        /// Lets the UI stop a pending WaitForProcessQuit; the process manager's Aborted event then
        /// maps to UpdateCheckFinished with Aborted.
        /// </summary>
        public void AbortWaitingForProcessQuit()
        {
            processManager.AbortWaitingForProcessQuit();
        }

        /// <summary>
        /// Used for local folder and file failures: it logs at fatal level and reports
        /// FailedLocalFileAccess with an exception that carries the message; callers return right
        /// after.
        /// </summary>
        private void FailFatal(string error)
        {
            Log.Fatal(error);
            OnUpdateCheckFinished(new UpdateCheckFinishedEventArgs(UpdateCheckResult.FailedLocalFileAccess, new Exception(error)));
        }

        #region IDisposable
        /// <summary>
        /// disposedValue under the shared lock makes repeated calls do nothing; the log system is
        /// shut down last, after the exit message is written.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (this.thisLock)
            {
                if (!this.disposedValue)
                {
                    if (disposing)
                    {
                        Log.Debug(GetType().Name + " disposing.");
                        this.processManager.Dispose();
                        Log.Info(GetType().Name + " exiting.");
                        LogSystem.Shutdown();
                    }
                    this.disposedValue = true;
                }
            }
        }

        private bool disposedValue;

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion //  IDisposable
    }
}
