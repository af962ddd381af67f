using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Velrovo.Platform.Logging;
using Velrovo.Platform.SelfUpdate.ConfigFiles;
using Velrovo.Platform.Toolbox;
using static Velrovo.Platform.Toolbox.App;
using static Velrovo.Platform.Toolbox.App.Assemblies;

namespace Velrovo.Platform.SelfUpdate
{
    public class BackgroundUpdater: IDisposable
    {
        LauncherConfigFile launcherConfig;
        LocalConfigFile local;
        RemoteVersionFile remote;
        FileSystemManager fm;
        WhatsNewReader whatsNewReader;
        PatchNotesInfo whatsNewInfo;
        PatchNotesViewer patchNotesViewer;

        bool initialized;

        string localConfigFilename = "";
        /// <summary>
        /// Signalled only to cut the daily sleep short when the sleeper is stopped; it starts
        /// unsignalled.
        /// </summary>
        AutoResetEvent backgroundSleeper = new AutoResetEvent(false);
        /// <summary>
        /// Stays at int.MaxValue until SetDailyUpdateHour computes a real first wake-up delay in
        /// milliseconds.
        /// </summary>
        int backgroundSleepDuration = int.MaxValue;
        bool backgroundSleeperRunning = false;

        DateTime lastAlphaQuery = DateTime.MinValue;

        UpdateInformationEventArgs currentClientArgs;

        #region Initialization

        /// <summary>
        /// Retrieves information about the current installation for the using client
        /// </summary>
        public string GetInstallationLog() => (fm?.GetLogfileContent() ?? "");

        /// <summary>
        /// Gets the filename of the local oinstallation logfile
        /// </summary>
        public string GetInstallationLogFilename() => fm?.LocalLogFilename ?? "";

        /// <summary>
        /// Gets the FullPath to the local config file
        /// </summary>
        public string ConfigLocation => local?.LocationOnDisk ?? "";

        /// <summary>
        /// Constructor
        /// </summary>
        public BackgroundUpdater()
        {
        }

        /// <summary>
        /// Initializes the BackgroundUpdater with necessary data and starts a background process waiting for 
        /// necessary event triggers. Also checks if an actual update is available
        /// </summary>
        /// <remarks>for the methods to be usable, a call to Initialize() must return true and stay true </remarks>
        public bool Initialize()
        {
            // Repeated calls return early, so the background check and config lookups run only
            // once per instance.
            if (initialized)
            {
                return initialized;
            }
            try {
                // Open local config file
                if (!FindLocalConfigFileRecursiveUp())
                {
                    throw new Exception("Could not find local config file.");
                }


                if (!ReadLauncherConfigFile())
                {
                    throw new Exception("Unable to read installer config file.");
                }

                // Create File System Manager
                fm = new FileSystemManager(launcherConfig);

                // The first update check starts before initialized is set; its callbacks do not go
                // through CheckInit.
                BackgroundCheckForUpdates();

                initialized = true;

            }
            catch (Exception ex)
            {
                Log.Error($"Exception caught initializing {GetType().Name} instance.", ex);
                initialized = false;
            }
                           
            return initialized;
        }

        /// <summary>
        /// asynchronously looks up patch notes on remote server and stores results to local file or throws an event
        /// </summary>
        private void StartWhatsNewLookup()
        {
            try {
                whatsNewReader = new WhatsNewReader(
                    remote.PatchNotesSource,
                    fm.GetInstalledLocalVersion(local.ExeName)
                    );
                // The reader reports back on its own thread, so whatsNewInfo is filled in
                // asynchronously and may still be null when the show methods run.
                whatsNewReader.WhatsNewCheckDone += (se, ev) =>
                {
                    whatsNewInfo = ev.PatchNotesInfo;
                    OnWhatsNewInformation(ev);
                };

                whatsNewReader.LookupPatchnotes();
            }
            catch (Exception ex)
            {
                Log.Error("Exception caught starting the whats new lookup thread.", ex);
            }
        }

        /// <summary>
        /// iterates upward in folder structure to find a .local.*.xml file which will be used for further queries
        /// </summary>
        private bool FindLocalConfigFileRecursiveUp()
        {
            try
            {
                var exeFolder = Exe.Folder; // current location
                // The number of separators caps how many parent levels are tried, so the search
                // cannot climb past the drive root.
                var separatorCount = exeFolder.Count(c => c == Path.DirectorySeparatorChar);
                // The search starts one level above the exe folder, never in the exe folder
                // itself.
                var searchFolder = Path.Combine(exeFolder, "..");
                var found = false;
                var zaehler = 0;
                while (!found && ++zaehler < separatorCount && Directory.Exists(searchFolder))
                {
                    var fileList = Directory.GetFiles(searchFolder, "*" + LocalConfigFile.FILENAME);
                    if (fileList?.Length > 0)
                    {
                        foreach (var file in fileList)
                        {
                            // The file name part before the first underscore must appear as a
                            // whole folder name in the search path, so a config belonging to
                            // another product in the same parent folder is skipped.
                            var productPrefix = Path.GetFileName(file).Split('_')[0];
                            if (searchFolder.Contains(Path.DirectorySeparatorChar + productPrefix + Path.DirectorySeparatorChar))
                            {
                                localConfigFilename = file;
                                local = XmlHelper.DeserializeFromFile<LocalConfigFile>(localConfigFilename);
                                local.LocationOnDisk = localConfigFilename;
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        searchFolder = Path.Combine(searchFolder, "..");
                    }
                }
                return found && local != null;
            }
            catch (Exception ex)
            {
                Log.Error("Exception while trying to find local configuration file.", ex);
                return false;
            }
        }

        /// <summary>
        /// Loads the launcher configfile belonging to the current installation into memory. Depends on localConfig contents
        /// </summary>
        private bool ReadLauncherConfigFile()
        {
            try
            {
                var lcfn = Path.Combine(local.LauncherLocation, LauncherConfigFile.FILENAME);
                if (File.Exists(lcfn))
                {
                    launcherConfig = XmlHelper.DeserializeFromFile<LauncherConfigFile>(lcfn);
                    launcherConfig.LocationOnDisk = lcfn;
                }
                // A missing launcher config file yields false, which makes Initialize fail.
                return launcherConfig != null;
            }
            catch (Exception ex)
            {
                Log.Error("Exception while trying to load launcher configuration file.", ex);
                return false;
            }
        }

        /// <summary>
        /// Check if the client properly called Initialize() with a positive result
        /// </summary>
        private void CheckInit()
        {
            if (!initialized)
            {
                throw new InvalidOperationException($"{GetType().Name} not initialized. Call Initialize() first and continue only if it returned true.");
            }
        }
        #endregion

        #region Event Definitions
        /// <summary>
        /// Sent when an update check has completed, in order to enable updates when something is found
        /// </summary>
        public event UpdateInformationEventHandler UpdateInformation;

        protected virtual void OnUpdateInformation(UpdateInformationEventArgs e)
        {
            currentClientArgs = e;
            UpdateInformation?.Invoke(this, e);
        }

        /// <summary>
        /// Sent when the what's new lookup has completed, in order to enable a window pop up action
        /// </summary>
        public event WhatsNewEventHandler WhatsNewInformation;
        protected virtual void OnWhatsNewInformation(WhatsNewEventArgs e)
        {
            WhatsNewInformation?.Invoke(this, e);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Queries the update source for a new version in order to trigger an update check.
        /// </summary>
        public void CheckForUpdates()
        {
            // Runs on another thread; an interactive check reports "no update" to the client as
            // well, through UpdateInformation.
            Toolbox.Delayed.RunParallel(() => this.UpdateCheckThread(true));

        }

        /// <summary>
        /// runs asynchronously to check for updates in regular intervals when the app is idle
        /// </summary>
        private void BackgroundCheckForUpdates()
        {
            Toolbox.Delayed.RunParallel(() => this.UpdateCheckThread(false));
        }

        /// <summary>
        /// starts the launcher exe in update mode (blocking call). Returns after an attempt has been made to launch the update process.
        /// </summary>
        public bool InstallUpdate(string additionalArguments = "")
        {
            try
            {
                Log.Info("Starting patch installation.");

                // call exe with appropriate options

                var launcherExe = Path.Combine(local.LauncherLocation, FileSystemManager.LAUNCHER_EXE_NAME);
                if (File.Exists(launcherExe))
                {
                    // currentClientArgs is set only by OnUpdateInformation, so the launcher is
                    // started only after a completed update check.
                    if (currentClientArgs != null)
                    {
                        Log.Info($"Persisting {LocalPatchInfoFile.FILENAME} for launcher.");
                        // The patch info is written to disk before the launcher starts, because
                        // the launcher reads it from there.
                        fm.SaveLocalPatchInfo(currentClientArgs);


                        var psi = new ProcessStartInfo()
                        {
                            FileName = launcherExe,
                            Arguments = AppInstaller.ARG_APPLY_UPDATE + (additionalArguments == "" ? "" : " " + additionalArguments),
                            UseShellExecute = true,
                        };
                        var launcherProcess = Process.Start(psi);
                        Log.Info($"Launcher process started: processId={launcherProcess.Id};");
                        return true;
                    }
                    else
                    {
                        Log.Error($"Can not start patch installation. {nameof(InstallUpdate)} has been called without a valid update check.");
                    }
                }
                else
                {
                    Log.Error($"Error trying to start launcher for update. {FileSystemManager.LAUNCHER_EXE_NAME} does not exist where expected.");
                }

                return false;

            }
            catch (Exception ex)
            {
                Log.Error("Exception caught while trying to start launcher for update.", ex);
                return false;
            }
        }

        private void UpdateCheckThread(bool interactive)
        {
            IDownloadManager download;
            try {
                download = Factory.CreateDownloadManager(launcherConfig);
                download.LoadRemoteVersionFile(
                    remote =>
                    {
                        // A null remote file means the download failed; nothing is reported and
                        // the previous remote data is kept.
                        if (remote != null)
                        {
                            this.remote = remote;

                            // look up what's new
                            this.StartWhatsNewLookup();

                            VersionComparer comparer = new VersionComparer(this.local, this.launcherConfig, this.remote);
                            if (comparer.UpdateAvailable)
                            {
                                this.PreparePatchInBackground(comparer, download, interactive);
                            }
                            else
                            {
                                // tell the client that there is no update, if the client wants to be informed
                                this.OnUpdateInformation(new UpdateInformationEventArgs(comparer, interactive));
                            }
                        }
                    }
                    );
            }
            catch (Exception ex)
            {
                Log.Error("Exception caught while checking remote version file.", ex);
            }
        }

        private void PreparePatchInBackground(VersionComparer comparer, IDownloadManager download, bool interactive)
        {
            download.DownloadRemotePatch(
                comparer.PatchFilename,
                localZip =>
                {
                    // A cancelled download leaves the zip unpacked and raises no event.
                    if (!download.LongRunningProcessWasCancelled)
                    {
                        Unzipper unzip = new Unzipper(localZip, launcherConfig);
                        unzip.Completed += (se, ev) =>
                        {
                            if (!unzip.FileExists)
                            {
                                Log.Error("Background patch download failed.");
                            }
                            else if (unzip.EncounteredError != null)
                            {
                                Log.Error("Exception caught during background patch unzip.", unzip.EncounteredError);
                            }
                            else
                            {
                                // The client is told about the update only after the patch is
                                // fully unpacked, so InstallUpdate can apply it at once.
                                OnUpdateInformation(new UpdateInformationEventArgs(comparer, interactive));
                            }
                        };
                        unzip.Unzip();
                    }
                });
        }

        /// <summary>
        /// Thread that sleeps until the time is right or something wakes the thread up to check for updates
        /// </summary>
        private void BackgroundUpdateSleeperThread()
        {
            // already running?
            if (backgroundSleeperRunning)
            {
                // This check-then-set is not atomic; two threads starting at the same moment could
                // both enter the loop.
                return;
            }

            // start the sleeping loop
            backgroundSleeperRunning = true;
            while (backgroundSleeperRunning)
            {
                try
                {
                    backgroundSleeper.WaitOne(backgroundSleepDuration);
                    // After the first computed wake-up, every later wait is one day (86,400,000
                    // ms).
                    backgroundSleepDuration = 24 * 3600 * 1000; // wait a day's time till waking up

                    // normal stop?
                    if (!backgroundSleeperRunning)
                    {
                        break;
                    }

                    BackgroundCheckForUpdates();
                }
                catch (Exception ex)
                {
                    Log.Error("Exception caught in backgroundUpdateSleeperThread. Thread going to sleep for one day.", ex);
                }

            }
        }

        private void StopBackgroundSleeper()
        {
            if (backgroundSleeperRunning)
            {
                // stop policy
                backgroundSleeperRunning = false;
                // Wakes a waiting sleeper at once so it sees the cleared flag and leaves the loop
                // instead of finishing its wait.
                backgroundSleeper.Set();

            }
        }


        /// <summary>
        /// Returns true if patch notes are available (WhatsNew always prefers to return latest version!)
        /// </summary>
        public bool PatchNotesAvailable => (whatsNewInfo?.PatchNotesAvailable ?? false);


        /// <summary>
        /// Gets/sets the Icon for the patch notes
        /// </summary>
        public Icon PatchNotesIcon { get; set; }

        /// <summary>
        /// Shows patch notes view window for Bugfixes, additions and remarks
        /// </summary>
        public void ShowPatchNotes()
        {
            if (PatchNotesAvailable)
            {
                // Patch notes and welcome page share one viewer; an open window is reused and only
                // cleared when it closes.
                if (patchNotesViewer == null)
                {
                    Log.Info("Showing patch notes.");
                    patchNotesViewer = new PatchNotesViewer(this.whatsNewInfo, this.PatchNotesIcon);
                    patchNotesViewer.WindowClosed += (se, ev) =>
                    {
                        Log.Info("Patch notes window closed.");
                        patchNotesViewer.Dispose();
                        patchNotesViewer = null;
                    };
                }
                // show patchnotes
                patchNotesViewer.ShowPatchNotes(PatchNotesViewStyle.NotTopMost);
            }
        }

        /// <summary>
        /// Returns true if a welcome page is available for the app (WhatsNew always prefers to return latest version!)
        /// </summary>
        public bool WelcomePageAvailable => (whatsNewInfo?.WelcomePageAvailable ?? false);

        /// <summary>
        /// Shows welcome page for users with a badge.
        /// </summary>
        public void ShowWelcomePage()
        {
            if (WelcomePageAvailable)
            {
                if (patchNotesViewer == null)
                {
                    Log.Info("Showing welcome page.");
                    patchNotesViewer = new PatchNotesViewer(this.whatsNewInfo, this.PatchNotesIcon);
                    patchNotesViewer.WindowClosed += (se, ev) =>
                    {
                        Log.Info("Patch notes window closed.");
                        patchNotesViewer.Dispose();
                        patchNotesViewer = null;
                    };
                }

                // show welcome page
                patchNotesViewer.ShowWelcomePage(PatchNotesViewStyle.NotTopMost);
            }
        }


        /// <summary>
        /// Writes the installation start status to the config file
        /// </summary>
        public BackgroundUpdater SetStartupOK(bool ok)
        {
            CheckInit();

            // mark installation healthy
            local.LastStartupOk = ok;
            fm.SaveLocalConfig(local);
            return this;
        }


        /// <summary>
        /// Gets the full path and filename for the installation program
        /// </summary>
        public string GetFullPathToLauncherExe()
        {
            CheckInit();

            return Path.Combine(local.LauncherLocation, FileSystemManager.LAUNCHER_EXE_NAME);
        }


        /// <summary>
        /// Puts the flag in the local config file
        /// </summary>
        public BackgroundUpdater SetCheckForUpdatesOnStartup(bool check)
        {
            CheckInit();

            local.CheckForUpdatesOnStartup = check;
            fm.SaveLocalConfig(local);
            return this;
        }

        /// <summary>
        /// Puts the daily update check time into the local config file, calculates seconds and restarts background thread
        /// </summary>
        /// <param name="hour">use values from 00 to 23 for hour time or -1 to disable</param>
        public BackgroundUpdater SetDailyUpdateHour(Int32 hour)
        {
            CheckInit();

            // change local config file
            StopBackgroundSleeper();

            // Any out-of-range value, such as -1, disables the daily check and stores an empty
            // hour.
            if (hour >= 0 && hour <= 23)
            {
                // fill in local data for client
                local.BackgroundUpdateCheckTimeHour = hour.ToString().PadLeft(2, '0');

                // calculate wakeup time and prepare
                Int32 delaySeconds = new Random().Next(3600);
                Int32 currentHour = DateTime.Now.Hour;
                // The delay counts from the current hour and ignores minutes, so the wake-up can
                // fall up to about an hour after the chosen hour starts.
                if (hour > currentHour)
                {
                    delaySeconds += (hour - currentHour) * 3600;
                }
                else
                {
                    // The same or an earlier hour rolls over to the next day. At 14:xx with hour 9
                    // the wait is (24 - 5) * 3600 = 68,400 s plus the random part; hour 14 gives a
                    // full 86,400 s.
                    delaySeconds += (24 - (currentHour - hour)) * 3600;
                }

                this.backgroundSleepDuration = delaySeconds * 1000;

                // start background sleeping thread

                Toolbox.Delayed.RunParallel(BackgroundUpdateSleeperThread);
            }
            else
            {
                local.BackgroundUpdateCheckTimeHour = "";
            }
            fm.SaveLocalConfig(local);
            return this;
        }

        /// <summary>
        /// Sets the user information for the current profile
        /// </summary>
        public BackgroundUpdater SetUserInformation(string username, string domain)
        {
            CheckInit();

            // Compares the raw input with the stored lowercase values, so mixed-case names rewrite
            // the config each time even when unchanged.
            if (local.LastKnownUser != username || local.LastKnownDomain != domain)
            {
                local.LastKnownUser = username.ToLower();
                local.LastKnownDomain = domain.ToLower();
                fm.SaveLocalConfig(local);
            }
            return this;
        }

        public BackgroundUpdater SetUserInformation(string userAtDomain)
        {
            CheckInit();

            if (userAtDomain.Contains("@"))
            {
                string[] bits = userAtDomain.Split('@');
                // Only the parts before and after the first '@' are used; anything after a second
                // '@' is dropped.
                return SetUserInformation(bits[0], bits[1]);
            }
            return SetUserInformation(userAtDomain, "");
        }

        /// <summary>
        /// Checks the (new) remote version file for this user's eligibility of alpha
        /// </summary>
        public void CheckIsEligibleForAlpha()
        {
            CheckInit();

            // The remote file is fetched again at most every 10 seconds; faster calls reuse the
            // cached copy.
            if (this.remote == null || ((DateTime.Now - lastAlphaQuery).TotalSeconds >= 10.0))
            {
                Log.Info("Querying new alphaUserFile for eligibility check.");
                lastAlphaQuery = DateTime.Now;
                IDownloadManager download = Factory.CreateDownloadManager(launcherConfig);
                if (download != null)
                {
                    download.LoadRemoteVersionFile(
                        remote =>
                        {
                            this.remote = remote;
                            SendAlphaInformationEvent();
                        }
                       );
                }
                else
                {
                    Log.Warn("Could not create downloadmanger - check launcher.xml if downloadsource is correct.");
                }
            }
            else
            {
                // use stored version
                Log.Info("Retrieving alpha eligibility data from current alphaUserfile.");
                SendAlphaInformationEvent();
            }
        }

        private void SendAlphaInformationEvent()
        {
            if (this.remote != null)
            {
                VersionComparer comparer = new VersionComparer(this.local, this.launcherConfig, this.remote);
                // Sent as non-interactive, so clients see eligibility through the same
                // UpdateInformation event as update checks.
                OnUpdateInformation(new UpdateInformationEventArgs(comparer, false));
            }
        }
        

        /// <summary>
        /// Switches between alpha usage and release-only usage per client preference
        /// </summary>
        public BackgroundUpdater SetIsUsingAlpha(bool isUsingAlpha)
        {
            CheckInit();

            if (isUsingAlpha != local.IsUsingAlpha)
            {
                local.IsUsingAlpha = isUsingAlpha;
                fm.SaveLocalConfig(local);

                // retrigger update check
                BackgroundCheckForUpdates();
            }
            return this;
        }


        /// <summary>
        /// Detects if the currently installed local version was a release version. CheckForUpdatesOnStartup has to be 
        /// enabled for accurate results.
        /// </summary>
        /// <returns>a boolean indicating installed version was a release version.</returns>
        public bool IsRunningVersionReleaseVersion()
        {
            // Needs a completed remote lookup; remote is null until a version file has loaded, and
            // the first line also needs fm to be set.
            var localVersion = this.fm.GetInstalledLocalVersion(this.local.ExeName);
            var versionEntry = this.remote.ServerVersions.Where(sv => sv.Version == localVersion).FirstOrDefault();
            if(versionEntry != null) {
                return versionEntry.Release;
            }
            // A version not listed on the server counts as not a release.
            return false;
        }

        #endregion

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Log.Debug($"{GetType().Name} disposing.");
                    // stop our background sleeper thread
                    StopBackgroundSleeper();
                    if (backgroundSleeper != null)
                    {
                        backgroundSleeper.Dispose();
                        backgroundSleeper = null;
                    }
                    // close patch notes viewer that is shown when it was invisible and forgotten
                    if (patchNotesViewer != null)
                    {
                        patchNotesViewer.Dispose();
                        patchNotesViewer = null;
                    }
                    Log.Info($"{GetType().Name} exiting.");
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
