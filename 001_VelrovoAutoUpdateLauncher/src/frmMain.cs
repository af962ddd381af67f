/*
 * The launcher's status window. It reads the launcher config from the exe's folder and builds an
 * AppInstaller from it and the command-line args. OnLoad decides from the installer's modes
 * whether the window shows, then starts CheckForUpdates. Installer events become label text,
 * progress values, icon changes, dialogs and a value for Program.RETURN_CODE, with UI work sent
 * through RunOnUIThread or Invoke. lastState, lastPercent and longRunningCancelled are shared by
 * the progress handler, SetupNextStep and the buttons, and cmdCancel.Tag carries the "may cancel"
 * flag to the delayed reveal of the secondary bar and buttons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Velrovo.Platform.Logging;
using Velrovo.Platform.SelfUpdate;
using Velrovo.Platform.SelfUpdate.ConfigFiles;
using Velrovo.Platform.Toolbox;

namespace Velrovo.AutoUpdate.Launcher
{
    public partial class frmMain : Form
    {
		/// <summary>
		/// Delay before the secondary bar and the cancel/kill buttons appear. ApplyStatusText hands
		/// it to Delayed.RunLatest keyed on progressLong, and HideLongRunningBar passes the same
		/// key to Delayed.Kill.
		/// </summary>
		private static readonly int LONG_RUNNING_SHOW_CANCEL_TIMEOUT_MILLIS = 10000;

		/// <summary>
		/// Every user-facing string and both mode icons are read from this manager, which is bound
		/// to the launcher's own exe assembly.
		/// </summary>
		private ResourceManager res;
        private string appDisplayName = "";
        private AppInstaller installer;
        private LauncherConfigFile launcherConfig;

        private PatchNotesViewer patchNotesViewer;

        /// <summary>
        /// Set in OnClosing. The patch-notes close handlers check it to finish a close that
        /// OnClosing had cancelled.
        /// </summary>
        private bool wantToClose;
        /// <summary>
        /// Mirrors the visibility chosen by OnLoad, ShowMe and HideMe. Those methods test this flag
        /// rather than the control.
        /// </summary>
        private bool isFormVisible;
        /// <summary>
        /// Guards OnLoad so its body runs once.
        /// </summary>
        private bool loaded;

        private Icon setupModeIcon;
        private Icon launchModeIcon;
        /// <summary>
        /// Offset from the cursor to the window's top-left corner, taken on left mouse down.
        /// MouseMove uses it to drag the window by any label or bar.
        /// </summary>
        private int lockedMouseX;
        private int lockedMouseY;

        /// <summary>
        /// UpdateCheckStarted resets this to LaunchingApplication. Any progress event whose state
        /// differs from it triggers SetupNextStep.
        /// </summary>
        private UpdateProgressState lastState = UpdateProgressState.LaunchingApplication;
        /// <summary>
        /// Starts at -10 so a first report of 0% logs, since 0 - (-10) = 10 meets the threshold of
        /// 10.
        /// </summary>
        private int lastPercent = -10;

        /// <summary>
        /// Set by the cancel button and copied into e.Cancel on cancellable progress events.
        /// SetupNextStep clears it at each new state.
        /// </summary>
        private bool longRunningCancelled;

        #region (Constructor, OnLoad, OnClosing)

        public frmMain()
        {
            // Must run first so the controls exist before the setup below fills them.
            InitializeComponent();

            // NOTE: Getting the embedded resources from our (!) assembly
            this.res = new ResourceManager("Velrovo.AutoUpdate.Launcher.Properties.Resources", App.Assemblies.Exe.Asm);

            try
            {
                // The config sits next to the exe. A missing or unreadable file throws into the
                // catch below.
                string configFilePath = Path.Combine(App.Assemblies.Exe.Folder, LauncherConfigFile.FILENAME);
                this.launcherConfig = XmlHelper.DeserializeFromFile<LauncherConfigFile>(configFilePath);
                this.launcherConfig.LocationOnDisk = configFilePath;

                // Raises the designer's maximum of 11. ApplyStatusText uses (int)state + 1 as the
                // master value and maps -1 to this maximum.
                this.progress.Maximum = 13;
                this.CreateAppDisplayName();

                this.lblAppName.Text = this.appDisplayName;

                this.lblUpper.Text = "";
                this.lblLower.Text = "";

                this.cmdKill.Text = this.res.GetString("BUTTON_KILL_PROCESSES");
                this.cmdCancel.Text = this.res.GetString("BUTTON_CANCEL");

                // The events are subscribed here, before OnLoad calls CheckForUpdates, so the
                // first notifications are not missed.
                this.installer = new AppInstaller(this.launcherConfig, Program.args);
                this.installer.UpdateCheckStarted += this.Installer_UpdateCheckStarted;
                this.installer.UpdateCheckFinished += this.Installer_UpdateCheckFinished;
                this.installer.UpdateProgress += this.Installer_UpdateProgress;
                this.installer.ProductIconReceived += this.Installer_ProductIconReceived;

                // NOTE: Provide external override mechanism for custom ICO file
                string externalIconPath = Path.Combine(App.Assemblies.Exe.Folder, "Launcher.ico");
                // A Launcher.ico beside the exe replaces the embedded launch icon. If it fails to
                // load, the error is swallowed and the embedded icon is used.
                if (File.Exists(externalIconPath))
                {
					try
					{
						launchModeIcon = new Icon(externalIconPath);
					}
					catch { }
				}

				// The setup icon is shown during install and update steps, and the launch icon
				// during checking and launching (see UpdateIcon).
				this.setupModeIcon = (Icon)this.res.GetObject("install_icon");

				if (this.launchModeIcon == null)
                {
					this.launchModeIcon = (Icon)this.res.GetObject("launch_icon");
				}

				this.Icon = this.launchModeIcon;
            }
            catch (Exception err)
            {
                // Any failure in the block above shows the error, records FAILED_CONFIG as the
                // return code and disposes the form.
                MessageBox.Show(this,
                   this.res.GetString("ERR_CONFIG_READ_FAILED") + "\r\n" + err.Message,
                   this.res.GetString("ERR_TITLE"),
                   MessageBoxButtons.OK,
                   MessageBoxIcon.Error);

                Program.RETURN_CODE = ReturnCode.FAILED_CONFIG;
                this.Dispose();
            }
        }

        /// <summary>
        /// DoEvents and the short sleep let the new image paint before the installer goes on.
        /// </summary>
        private void Installer_ProductIconReceived(object sender, ItemEventArgs<Image> e)
        {
            this.RunOnUIThread(() =>
            {
                this.picProductIcon.Image = e.Item;
                Application.DoEvents();
                Thread.Sleep(10);
            });
        }

        protected override void OnLoad(EventArgs e)
        {
            // Mono raises OnLoad again each time the handle is recreated (ShowInTaskbar does that).
            if (this.loaded) return;
            // Set before base.OnLoad so a reentrant call returns at once.
            this.loaded = true;
            base.OnLoad(e);

            // The window shows only when not silent and in post-install, install or apply-update
            // mode. Post-install opens maximized, and every other case starts hidden and off the
            // taskbar.
            if (!this.installer.IsSilentMode &&
                (this.installer.IsPostInstallMode || this.installer.IsInstallMode || this.installer.IsApplyUpdateMode))
            {
                this.TopMost = true;
                this.ShowInTaskbar = true;
                this.Visible = true;
                this.WindowState = this.installer.IsPostInstallMode ? FormWindowState.Maximized : FormWindowState.Normal;
            }
            else
            {
                this.ShowInTaskbar = false;
                this.Visible = false;
            }

            this.isFormVisible = this.Visible;
            // The check starts only after visibility is settled, because ShowMe and HideMe read
            // isFormVisible.
            this.installer?.CheckForUpdates();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            this.wantToClose = true;
            e.Cancel = this.patchNotesViewer != null; // Stop launcher closing if we have to show the patch notes separatly.
			if (e.Cancel)
			{
                // Hides the window while the viewer stays open. The viewer's close handler calls
                // Close again once wantToClose is true and patchNotesViewer is null.
                this.Visible = false;
				Log.Info("Launcher stop delayed. Patch notes are still displayed.");
			}
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Runs after the close goes through, so a close that OnClosing cancelled keeps the
            // installer alive.
            this.installer?.Dispose();
            base.OnClosed(e);
        }

        #endregion
        #region (Main Window)

        private void frmMain_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Stores where inside the window the left click landed.
                this.lockedMouseX = Cursor.Position.X - this.Left;
                this.lockedMouseY = Cursor.Position.Y - this.Top;
            }
        }

        private void frmMain_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Keeps that stored offset, so the window follows the cursor.
                this.Location = new Point(Cursor.Position.X - this.lockedMouseX, Cursor.Position.Y - this.lockedMouseY);
            }
        }

        #endregion
        #region (AppInstaller Events)

        /// <summary>
        /// Handles each progress report: resets on a state change, logs throttled progress, passes
        /// the user's cancel request back, then updates the display according to the state.
        /// </summary>
        private void Installer_UpdateProgress(object sender, UpdateProgressEventArgs e)
        {
            // A new state resets the per-step counters, hides the secondary bar and switches the
            // icon for the new state.
            if (this.lastState != e.State)
            {
                this.lastState = e.State;
                this.SetupNextStep();
            }

            bool noPercentage = e.PercentComplete == -1;

            // Logs only when there is no percentage or the percentage rose by at least 10 since
            // the last entry, for example 0, 12, 25, 37. DisplayPatchnotes is never logged here.
            if (e.State != UpdateProgressState.DisplayPatchnotes &&
                (noPercentage ||
                e.PercentComplete - this.lastPercent >= 10))
            {
				// A report without a percentage leaves the baseline as it is, so later percentages
				// are still compared with the last logged one.
				if (!noPercentage)
				{
					this.lastPercent = e.PercentComplete;
				}

				Log.Info($"Update progress: {e.State}{(noPercentage ? "" : $" {e.PercentComplete}%")}.");
			}

            // The cancel request reaches the installer only through reports it marks as
            // cancellable.
            if (e.CanBeCancelled)
            {
                e.Cancel = this.longRunningCancelled;
            }

            switch (e.State)
            {
                case UpdateProgressState.DownloadingUpdate:
                    var downloadStatusText = GetTextForStatus(e.State);
                    var downloadPercentText = !noPercentage ? $"{e.PercentComplete} %" : "";
                    // ShowMe brings up a hidden window once a download starts, unless in silent
                    // mode.
                    this.ApplyStatusText(downloadStatusText, downloadPercentText, ((int) e.State + 1), e.PercentComplete, e.CanBeCancelled);
                    this.ShowMe();
					break;

                case UpdateProgressState.WaitingForProcessExit:
                    this.ShowMe();
                    // The lower label asks the user to close the app. The extra Click handler
                    // aborts the wait and is removed in that handler or after a successful kill.
                    this.ApplyStatusText(GetTextForStatus(e.State), string.Format(this.res.GetString("STATUS_PLEASE_CLOSE_APP"), this.appDisplayName), ((int) e.State + 1), -1, e.CanBeCancelled);
                    this.cmdCancel.Click += this.cmdCancel_WaitForExit_Click;
					break;

                case UpdateProgressState.DisplayPatchnotes:
                    // This state updates the text without calling ShowMe. DisplayPatchNotes opens
                    // its own window.
                    this.ApplyStatusText(GetTextForStatus(e.State), "", ((int) e.State + 1), -1);
                    this.DisplayPatchNotes(e.DataObject);
                    break;

				case UpdateProgressState.UninstallingApp:
                    this.ShowMe();
                    this.ApplyStatusText(GetTextForStatus(e.State), "", ((int) e.State + 1), -1);
                    // Uninstalling reports no percentage, so the main bar switches to marquee.
                    this.SwitchToMarquee();
                    break;

				case UpdateProgressState.DisplayMsiWarning:
					// The window is hidden for this state.
					this.HideMe();
					break;

                case UpdateProgressState.ContactingUpdateServer:
                case UpdateProgressState.PerformingVersionCompare:
                default:
                    // These states only update the text. They show the window only if it is
                    // already visible.
                    var statusText = GetTextForStatus(e.State);
					var percentText = !noPercentage ? $"{e.PercentComplete} %" : "";
					this.ApplyStatusText(statusText, percentText, ((int) e.State + 1), e.PercentComplete, e.CanBeCancelled);
					break;
			}
        }

        private void Installer_UpdateCheckStarted(object sender, EventArgs e)
        {
			Log.Info("Update check started.");
			// Resetting here makes the first progress report with any other state run
			// SetupNextStep.
			this.lastState = UpdateProgressState.LaunchingApplication;
            this.ApplyStatusText(this.res.GetString("STATUS_STARTED"), "", 0);
        }

        private void Installer_UpdateCheckFinished(object sender, UpdateCheckFinishedEventArgs e)
        {
            // Clears the secondary bar and cancel state before the final result is shown. The icon
            // follows the last reported state.
            this.SetupNextStep();
            Log.Info($"Update check finished: status=\"{e.Result}\";");

            switch (e.Result)
            {
                case UpdateCheckResult.Success:
                    this.RedBar(false);
                    // A master value of -1 fills the main bar to its maximum before the close.
                    this.ApplyStatusText(this.res.GetString("STATUS_DONE"), this.res.GetString("STATUS_LAUNCHING"), -1);
                    this.CloseMe();
                    break;

                case UpdateCheckResult.AskForReinstall:
                    this.RedBar(false);
                    this.ApplyStatusText(this.res.GetString("STATUS_DONE"), "", -1);
                    this.AskForReinstall();
                    break;

                case UpdateCheckResult.FailedLocalFileAccess:
                    this.RedBar(true);
                    this.ApplyStatusText(this.res.GetString("STATUS_DONE_WITH_ERRORS"), "", -1);
                    Program.RETURN_CODE = ReturnCode.FAILED_FILE_ACCESS;
                    // With no exception, only the resource text is shown.
                    this.ErrorMessage(this.res.GetString("ERR_TITLE"), this.res.GetString("ERROR_LOCAL_FILE_ACCESS") + e.Exception?.Message);
                    break;

                case UpdateCheckResult.FailedHashCheck:
                    this.RedBar(true);
                    this.ApplyStatusText(this.res.GetString("STATUS_DONE_WITH_ERRORS"), "", -1);
                    this.AskForReinstallHashCheck();
                    break;

				case UpdateCheckResult.FailedAppNotLaunchable:
					this.RedBar(true);
					this.ApplyStatusText(this.res.GetString("STATUS_DONE_WITH_ERRORS"), "", -1);
					Program.RETURN_CODE = ReturnCode.FAILED_NOT_LAUNCHABLE;
					this.ErrorMessage(this.res.GetString("ERR_TITLE"), this.res.GetString("ERROR_APP_LAUNCH_FAILED") + this.res.GetString("ERROR_APP_NOT_LAUNCHABLE"));
					break;

				case UpdateCheckResult.FailedWithException:
                    this.RedBar(true);
					this.ApplyStatusText(this.res.GetString("STATUS_DONE_WITH_ERRORS"), "", -1);
					Program.RETURN_CODE = ReturnCode.FAILED_OTHER;
					this.ErrorMessage(this.res.GetString("ERR_TITLE"), this.res.GetString("ERROR_APP_LAUNCH_FAILED") + e.Exception?.Message);
					break;

				case UpdateCheckResult.InstallFailed:
					this.RedBar(true);
					this.ApplyStatusText(this.res.GetString("STATUS_DONE_WITH_ERRORS"), "", -1);
					Program.RETURN_CODE = ReturnCode.FATAL_INSTALL_FAILED;
					this.ErrorMessage(this.res.GetString("ERR_TITLE"), this.res.GetString("ERROR_APP_INSTALL_FAILED"));
					break;

				case UpdateCheckResult.Aborted:
					this.RedBar(true);
					this.ApplyStatusText(this.res.GetString("STATUS_DONE_WITH_ERRORS"), "", -1);
					Program.RETURN_CODE = ReturnCode.FATAL_ABORTED;
					this.ErrorMessage(this.res.GetString("ERR_TITLE"), this.res.GetString("ERROR_APP_INSTALL_ABORTED"));
					break;

				case UpdateCheckResult.UninstallSuccess:
					Program.RETURN_CODE = ReturnCode.SUCCESS;
					// UninstallSuccess and UninstallFailed close at once, with no final status text and no
					// delay.
					this.RunOnUIThread(this.Close);
					break;

				case UpdateCheckResult.UninstallFailed:
					Program.RETURN_CODE = ReturnCode.FAILED_UNINSTALL;
					this.RunOnUIThread(this.Close);
					break;
			}
		}

		#endregion

		/// <summary>
		/// Closes at once in install or uninstall mode or when hidden. Otherwise it waits 1500 ms
		/// via Delayed.RunSoonest so the final status can be read.
		/// </summary>
		private void CloseMe()
        {
		    if (this.installer.IsInstallMode || this.installer.IsUninstallMode || !this.isFormVisible)
            {
                this.RunOnUIThread(this.Close);
				return;
            }

			Delayed.RunSoonest(this, 1500, delegate (object state, int elapsed)
            {
                this.RunOnUIThread(this.Close);
            });
        }

        /// <summary>
        /// Does nothing in silent mode or when already hidden. Invoke blocks until the window is
        /// hidden.
        /// </summary>
        private void HideMe()
        {
			if (this.installer.IsSilentMode || !this.isFormVisible)
            {
                return;
            }

			this.Invoke((Action)(() =>
            {
                this.ShowInTaskbar = false;
                this.isFormVisible = false;
                this.Visible = false;
                Application.DoEvents(); // ensures that the message loop processes the event queue before next label changes takes place
                Thread.Sleep(10);
            }));
        }

        /// <summary>
        /// Counterpart of HideMe. It also sets WindowState to Normal, because the designer starts
        /// the form minimized.
        /// </summary>
        private void ShowMe()
        {
			if (this.installer.IsSilentMode || this.isFormVisible)
            {
                return;
            }

			// Invoke, not BeginInvoke: ShowInTaskbar recreates the handle, and under Mono a post from
			// the calling thread while that runs fails.
			this.Invoke((Action)(() =>
            {
                this.ShowInTaskbar = true;
                this.isFormVisible = true;
                this.Visible = true;
                this.WindowState = FormWindowState.Normal;

				this.Refresh();
				Application.DoEvents(); // ensures that the message loop processes the event queue before next label changes takes place
                Thread.Sleep(10);
            }));
        }

        /// <summary>
        /// Marquee needs no values. The red bar and the secondary bar are hidden so they do not
        /// cover or confuse it.
        /// </summary>
        private void SwitchToMarquee()
        {
            this.RunOnUIThread(() =>
            {
                this.lblRedBar.Visible = false;
                this.lblRedBar.Refresh();
                this.progress.Style = ProgressBarStyle.Marquee;
                this.HideLongRunningBar();
            });
        }
        
		/// <summary>
		/// The red label has the main bar's location and size and was added to Controls earlier, so
		/// when visible it covers the bar as an error marker.
		/// </summary>
		private void RedBar(bool visible)
        {
            this.RunOnUIThread(() =>
            {
                this.lblRedBar.Visible = visible;
                this.lblRedBar.Refresh();
                this.HideLongRunningBar();
            });
        }

        /// <summary>
        /// Post-install always uses the launch icon. Otherwise the checking and launching states
        /// use it, and every other state uses the setup icon.
        /// </summary>
        private void UpdateIcon(UpdateProgressState state)
        {
            this.RunOnUIThread(() =>
            {
				if (this.installer.IsPostInstallMode)
				{
					this.Icon = this.launchModeIcon;
				}
				else
				{
					bool isCheckingUpdates = state == UpdateProgressState.ContactingUpdateServer
											 || state == UpdateProgressState.PerformingVersionCompare
											 || state == UpdateProgressState.VerifyingInstallation
											 || state == UpdateProgressState.LaunchingApplication
											 || state == UpdateProgressState.DisplayPatchnotes;
					
					this.Icon = isCheckingUpdates ? this.launchModeIcon : this.setupModeIcon;
				}
            });
        }

		/// <summary>
		/// masterProgress -1 means "full", and the main bar only moves forward. For example, at 5 a
		/// call with 3 leaves it at 5. A percentage or a cancellable step schedules the delayed
		/// reveal of the secondary bar and buttons, and any other call resets the secondary bar to
		/// 0.
		/// </summary>
		private void ApplyStatusText(string upperLabel, string lowerLabel, int masterProgress, int percentComplete = -1, bool canBeCancelled = false)
        {
            this.RunOnUIThread(() =>
            {
				// Text to bit Labels
				this.lblUpper.Text = upperLabel;
                this.lblLower.Text = lowerLabel;

                this.lblUpper.Refresh();
                this.lblLower.Refresh();

                // Show cancel button only on request
                this.cmdCancel.Tag = canBeCancelled;
				// Hiding here runs at once. Showing only happens after the delay below.
				if (!canBeCancelled)
				{
					this.cmdCancel.Visible = false;
					this.cmdKill.Visible = false;
				}

				// Progress in percent for current task
				if (masterProgress == -1)
                {
                    // -1 is mapped to the current maximum, which is 13 after the constructor.
                    masterProgress = this.progress.Maximum;
                }
                if (masterProgress > this.progress.Value)
                {
                    this.progress.InstantValue(masterProgress);
                }
                this.progress.Refresh();

                if (percentComplete != -1 || canBeCancelled)
                {
                    Delayed.RunLatest(this.progressLong, LONG_RUNNING_SHOW_CANCEL_TIMEOUT_MILLIS,
                        delegate
                        {
                            this.RunOnUIThread(() =>
							{
								// Reads the bar value, Tag and lastState when the delay ends, not
								// when it was scheduled. The kill button is offered only while
								// waiting for process exit.
								this.progressLong.Visible = this.progressLong.Value > 0;
								this.cmdCancel.Visible = (bool) this.cmdCancel.Tag;
								this.cmdKill.Visible = this.cmdCancel.Visible && this.lastState == UpdateProgressState.WaitingForProcessExit;
							});
                        });

                    this.progressLong.InstantValue(percentComplete);
                    this.progressLong.Refresh();
                }
                else
                {
                    this.progressLong.Value = 0;
                }
			});
        }

        #region (Status Text Methods)

        /// <summary>
        /// Called at each state change and when the check ends. It reopens logging at the next
        /// percentage and drops an earlier cancel request.
        /// </summary>
        private void SetupNextStep()
        {
            this.lastPercent = -10;
            this.longRunningCancelled = false;
			this.HideLongRunningBar();
            this.UpdateIcon(this.lastState);
		}

		/// <summary>
		/// Cancels the pending reveal, hides and zeroes the secondary bar, and sets Tag to false so
		/// nothing stays visible. It also re-enables buttons that a cancel or kill had disabled.
		/// </summary>
		private void HideLongRunningBar()
        {
            Delayed.Kill(this.progressLong);
            this.RunOnUIThread(() =>
            {
                this.progressLong.Visible = false;
                this.progressLong.Value = 0;
                this.progressLong.Refresh();
                this.cmdCancel.Visible = false;
                this.cmdCancel.Tag = false;
                this.cmdKill.Visible = false;
                this.EnableButtons(true);
            });
        }

        /// <summary>
        /// Used before a reinstall. Zeroing the main bar lets the forward-only rule in
        /// ApplyStatusText start again.
        /// </summary>
        private void ResetStatus()
        {
            this.RunOnUIThread(() =>
            {
                this.lblUpper.Text = "";
                this.lblLower.Text = "";

                this.lblUpper.Refresh();
                this.lblLower.Refresh();

                this.progress.InstantValue(0);
                this.progress.Refresh();
				
				this.HideLongRunningBar();
                this.RedBar(false);
            });
        }

        private string GetTextForStatus(UpdateProgressState state)
        {
            switch (state)
            {
                case UpdateProgressState.ApplyingUpdate: return this.res.GetString("STATUS_APPLYING_UPDATE");
                case UpdateProgressState.ContactingUpdateServer: return this.res.GetString("STATUS_CONTACTING_SERVER");
                case UpdateProgressState.DownloadingUpdate: return this.res.GetString("STATUS_DOWNLOADING");
                case UpdateProgressState.LaunchingApplication: return this.res.GetString("STATUS_LAUNCHING_APPLICATION");
                case UpdateProgressState.PerformingVersionCompare: return this.res.GetString("STATUS_VERSION_COMPARE");
                case UpdateProgressState.RemovingOldVersion: return this.res.GetString("STATUS_REMOVING_OLD_VERSION");
                case UpdateProgressState.UnzippingUpdate: return this.res.GetString("STATUS_UNZIPPING");
                case UpdateProgressState.WaitingForProcessExit: return this.res.GetString("STATUS_WAIT_FOR_EXIT");
                case UpdateProgressState.DisplayPatchnotes: return this.res.GetString("STATUS_PATCH_NOTES");
				case UpdateProgressState.UninstallingApp: return this.res.GetString("STATUS_UNINSTALLING");
				case UpdateProgressState.VerifyingUpdate:
                case UpdateProgressState.VerifyingInstallation: return this.res.GetString("STATUS_VERIFYING");
            }

            // States with no text case get an empty upper label.
            return "";
        }

        private void CreateAppDisplayName()
        {
            if (this.launcherConfig != null)
            {
                // Only the first two letters of the UI culture count. "de" picks the German name
                // and any other culture the English one.
                string culture = Thread.CurrentThread.CurrentUICulture.ToString().ToLower().Substring(0, 2);

				this.appDisplayName = culture == "de" ? this.launcherConfig.AppDisplayName_DE : this.launcherConfig.AppDisplayName_EN;
			}
        }

        #endregion

        private void DisplayPatchNotes(object dataObject)
        {
            // Nothing is shown in silent mode or when the user missed an MSI update.
            if (this.installer.IsSilentMode || this.installer.UserMissedMsiUpdate)
            {
                return;
            }

            this.RunOnUIThread(() =>
            {
                if (dataObject is PatchNotesInfo)
                {
                    var info = dataObject as PatchNotesInfo;

                    // On first run or after install, an available welcome page takes precedence
                    // and the method returns, so patch notes are not shown as well.
                    if (this.installer.IsFirstRun || this.installer.IsPostInstallMode)
                    {
                        if (info.WelcomePageAvailable)
                        {
                            Log.Info("Showing welcome window.");
                            this.patchNotesViewer = new PatchNotesViewer(info, this.Icon);
                            // Disposes and clears the viewer so OnClosing no longer blocks, then
                            // closes the form if a close was already requested.
                            this.patchNotesViewer.WindowClosed += (se, ev) =>
                            {
                                this.patchNotesViewer.Dispose();
                                this.patchNotesViewer = null;
                                if (this.wantToClose)
                                {
                                    Log.Info("Welcome window closed. Shutting down.");
                                    this.Close();
                                }
                            };
                            this.patchNotesViewer.ShowWelcomePage(PatchNotesViewStyle.TopMost);
                            return;
                        }
                    }

                    // Patch notes are never shown in post-install mode.
                    if (!this.installer.IsPostInstallMode && info.PatchNotesAvailable)
                    {
                        Log.Info("Showing patch notes window.");
						this.patchNotesViewer = new PatchNotesViewer(info, this.Icon);
                        this.patchNotesViewer.WindowClosed += (se, ev) =>
                        {
							this.patchNotesViewer.Dispose();
							this.patchNotesViewer = null;
							if (this.wantToClose)
                            {
                                Log.Info("Patch notes window closed. Shutting down.");
                                this.Close();
                            }
                        };
                        this.patchNotesViewer.ShowPatchNotes(PatchNotesViewStyle.TopMost);
                    }
                }
            });
        }

        /// <summary>
        /// Yes resets the display and runs the check again with true. No launches the current
        /// version. Cancel records USER_CANCEL and closes.
        /// </summary>
        private void AskForReinstall()
        {
            this.RunOnUIThread(() =>
            {
                if (!this.ReinstallQuestionMayContinue())
                {
                    return;
                }

                var result = MessageBox.Show(this, this.res.GetString("QUESTION_REINSTALL_TEXT"), this.res.GetString("QUESTION_REINSTALL_TITLE"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                if (result == DialogResult.Yes)
                {
                    Log.Info("AskForReinstall: User decided to reinstall the app.");
                    this.ResetStatus();
                    this.installer.CheckForUpdates(true);
                }
                else if (result == DialogResult.No)
                {
                    Log.Info("AskForReinstall: User decided to launch current version again.");
                    this.installer.LaunchCurrentVersion(true);
                }
				else if (result == DialogResult.Cancel)
				{
					Log.Info("AskForReinstall: User decided to quit.");
					Program.RETURN_CODE = ReturnCode.USER_CANCEL;
					this.Close();
				}
			});
        }

        /// <summary>
        /// Offers only reinstall (Yes) or quit (No).
        /// </summary>
        private void AskForReinstallHashCheck()
        {
            this.RunOnUIThread(() =>
            {
                if (!this.ReinstallQuestionMayContinue())
                {
                    return;
                }

                var result = MessageBox.Show(this, this.res.GetString("QUESTION_HASH_CHECK_FAILED"), this.res.GetString("ERROR_APP_HASH_CHECK_FAILED"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                if (result == DialogResult.Yes)
                {
                    Log.Info("AskForReinstall-HashCheck: User decided to reinstall the app.");
                    this.ResetStatus();
                    this.installer.CheckForUpdates(true);
                }
                else if (result == DialogResult.No)
                {
                    Log.Info("AskForReinstall-HashCheck: User decided to quit.");
                    Program.RETURN_CODE = ReturnCode.USER_CANCEL;
                    this.Close();
                }
			});
        }

        /// <summary>
        /// In silent mode no dialog may appear, so the form closes with USER_CANCEL and the caller
        /// must stop.
        /// </summary>
        private bool ReinstallQuestionMayContinue()
        {
            if (this.installer.IsSilentMode)
            {
                Log.Warn("AskForReinstall may not ask the user due to silent mode. Exiting.");
                Program.RETURN_CODE = ReturnCode.USER_CANCEL;
                this.Close();

                return false;
            }

            return true;
        }

        /// <summary>
        /// In silent mode the error is only logged and the form closes. Otherwise a modal box is
        /// shown and the form closes afterwards unless closeMe is false.
        /// </summary>
        private void ErrorMessage(string title, string text, bool closeMe = true)
        {
            this.RunOnUIThread(() =>
            {
                if (this.installer.IsSilentMode)
                {
                    Log.Warn("Error message can not be displayed due to silent mode. Exiting.");
                    Log.Error("Error to show was [" + title + "]: " + text);
                    this.Close();
                    return;
                }

                MessageBox.Show(this, text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);

                if (closeMe)
                {
                    this.Close();
                }
            });
        }

        #region (Buttons)

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // Takes effect at the next cancellable progress report. The buttons stay disabled
            // until HideLongRunningBar re-enables them.
            this.longRunningCancelled = true;
            this.EnableButtons(false);
        }

        /// <summary>
        /// Runs together with cmdCancel_Click while subscribed during WaitingForProcessExit. It
        /// unsubscribes itself so it fires once.
        /// </summary>
        private void cmdCancel_WaitForExit_Click(object sender, EventArgs e)
		{
			this.installer.AbortWaitingForProcessQuit();

			this.cmdCancel.Click -= this.cmdCancel_WaitForExit_Click;
            this.EnableButtons(false);
		}

        private void cmdKill_Click(object sender, EventArgs e)
        {
            // The status keeps the current step and Tag stays true, so the buttons can show again
            // after the delay.
            this.ApplyStatusText(GetTextForStatus(this.lastState), this.res.GetString("STATUS_APPS_ARE_BEING_KILLED"), ((int) this.lastState + 1), -1, true);
            this.EnableButtons(false);
            
            // On success, waiting no longer needs aborting. On failure, the user may try again or
            // cancel.
            if (this.installer.TryToKillAppProcesses())
            {
                this.cmdCancel.Click -= this.cmdCancel_WaitForExit_Click;
            }
            else
            {
                this.EnableButtons(true);
            }
        }

        private void EnableButtons(bool enabled)
        {
            this.cmdCancel.Enabled = enabled;
            this.cmdKill.Enabled = enabled;
            
            this.cmdCancel.Refresh();
            this.cmdKill.Refresh();

            // The wait cursor marks the time a cancel or kill is in progress.
            this.Cursor = enabled ? Cursors.Default : Cursors.WaitCursor;
        }

        #endregion

    }
}
