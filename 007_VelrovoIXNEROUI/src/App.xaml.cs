/*
 * WPF application class that decides at startup which mode the process runs in and then opens the
 * first windows. The constructor sets up Sentry crash reporting and starts a session. OnStartup
 * reads the command line to pick a mode: a provisioning link (server, user name, hotdesking id and
 * token), a callto/tel number, or uninstall. It then deals with other running instances by killing
 * them, forwarding the number over a named pipe, or bringing them to the front and exiting. It
 * checks the last shutdown for a crash, starts the business layer and hands over to HandleStartup.
 * OnExit undoes that startup only when skipShutdown and UninstallMode are both false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Sentry;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.Resources;
using static Velrovo.IXNERO.Resources.Const;
using Velrovo.IXNERO.UI.ViewModels;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using SearchManager = Velrovo.UniConnect.SearchEngine.SearchManager;
using ToolboxApp = Velrovo.Platform.Toolbox.App;

namespace Velrovo.IXNERO.UI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set by the "u" switch. OnExit reads it so the business layer, which is never started on
        /// this path, is not stopped.
        /// </summary>
        public static bool UninstallMode { get; private set; } = false;
        /// <summary>
        /// This and the next three values are filled only when the process is started through a
        /// provisioning link, and stay empty otherwise.
        /// </summary>
        public static string ParsedServer { get; private set; } = "";
        public static string ParsedUserName { get; private set; } = "";
        public static string ParsedToken { get; private set; } = "";
        public static string ParsedHotdeskingId { get; private set; } = "";
        /// <summary>
        /// Holds the whole argument string of a provisioning link. While it is empty, HandleStartup
        /// treats the start as a normal one, and OnStartup runs the crash check.
        /// </summary>
        public static string ClickedURL { get; private set; } = "";
        /// <summary>
        /// Shown with autoClose false, so it does not close itself when the application finishes
        /// loading.
        /// </summary>
        public static SplashScreen SplashScreen { get; private set; } = new SplashScreen(@"SplashScreen.png");

        /// <summary>
        /// Holds the number taken from a callto/tel argument after the prefixes are stripped and a
        /// leading "00" is turned into "+".
        /// </summary>
        public static string CallToNumber { get; set; } = "";

        /// <summary>
        /// Set on every early exit from OnStartup so OnExit does not stop a business layer that was
        /// never started. It also keeps OnExit from marking the last shutdown as OK.
        /// </summary>
        private bool skipShutdown = false;

        private LogContext logContext = new LogContext();

        public App()
        {
            // The major and minor parts of this version become the Sentry release, so builds that
            // differ only in build or revision number report under the same release.
            var assemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            var options = new SentryOptions
            {
                Dsn = "https://SENTRY_PUBLIC_KEY@analytics.example/5",
                Debug = false,
                TracesSampleRate = 1.0,
                StackTraceMode = StackTraceMode.Enhanced,
                IsGlobalModeEnabled = true,
                AutoSessionTracking = false,
                Release = $"{Brandings.ReleaseName}@{assemblyVersion.Major}.{assemblyVersion.Minor}"
            };
            // Ends the session as crashed before any event is sent, then returns the event
            // unchanged so it is still sent. This includes the event log entries that OnStartup
            // forwards after an unclean shutdown.
            options.SetBeforeSend(_ =>
            {
                SentrySdk.EndSession(SessionEndStatus.Crashed);
                return _;
            });
            // Global mode gives one shared scope for the whole process rather than one per thread,
            // so the tag set below applies to events from any thread.
            SentrySdk.Init(options);

            SentrySdk.ConfigureScope(scope =>
            {
                scope.SetTag("origin", "unknown");
            });
            // The session is started by hand because AutoSessionTracking is off.
            SentrySdk.StartSession();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // If the setting is missing, software rendering is used.
            if (Settings.Instance.GetBool(SettingNames.USE_SW_RENDERING, true))
            {
                RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }

            // The switches "s", "d" and "u" are looked up by name with Exists, and ToString gives
            // back the whole argument text for the URL checks.
            var clArgs = ToolboxApp.ParseCommandline(e.Args, "/-+", "=");

            // Silent and deleteData only matter in uninstall mode.
            bool silent = clArgs.Exists("s");
            bool deleteData = clArgs.Exists("d");

            // Sends errors to the Windows Application event log until the business layer is
            // running. The appender is removed again before the business layer starts, and
            // re-added if that start fails.
            var tmpAppender = new EventLogAppender("Application", "Application");
            Log.Instance.AddAppender(tmpAppender);
            try
            {
                // The kill loop below skips the current process id, and the check further down
                // counts more than one entry as another instance running.
                var runningInstances = ToolboxApp.AppProcess.GetRunningInstances(true);

                // Takes the text up to and including the first '?'. With no '?', IndexOf gives -1,
                // so the length is 0, the prefix is empty and the link branch is skipped.
                var clickedURLPrefix = clArgs.ToString().Substring(0, clArgs.ToString().IndexOf("?") + 1);
                if (clickedURLPrefix.Contains(Const.Strings.AppParams.URL_PREFIX))
                {
                    var startPrefix = Const.Strings.AppParams.URL_PREFIX;

                    ClickedURL = clArgs.ToString();
                    // For a prefix ending in "srv/hd7?", serverPlusHdId is "srv/hd7?",
                    // ParsedServer is "srv" and ParsedHotdeskingId is "hd7". With no '/' after the
                    // server, Substring(0, -1) throws, and the outer catch shows AppError.
                    var serverPlusHdId = clickedURLPrefix.Substring(clickedURLPrefix.IndexOf(startPrefix) + startPrefix.Length);

                    ParsedServer = serverPlusHdId.Substring(0, serverPlusHdId.IndexOf("/"));
                    ParsedHotdeskingId = clickedURLPrefix.Substring(clickedURLPrefix.LastIndexOf("/") + 1, clickedURLPrefix.IndexOf("?") - clickedURLPrefix.LastIndexOf("/") - 1);

                    // The user name is the first value up to its first '&'. With no '&', Substring
                    // throws, and the outer catch handles it.
                    ParsedUserName = HttpUtility.UrlDecode(clArgs[0].Value.Substring(0, clArgs[0].Value.IndexOf("&")));
                    var urlParams = clArgs[0].Value.Split('&').ToList();
                    // A missing token or device-type parameter makes FirstOrDefault return null
                    // and throws here. Replacing spaces with "+" restores '+' characters that
                    // UrlDecode turned into spaces.
                    ParsedToken = HttpUtility.UrlDecode(urlParams.FirstOrDefault(p => p.StartsWith(Const.Strings.AppParams.URL_TOKEN)).Substring(Const.Strings.AppParams.URL_TOKEN.Length)).Replace(" ", "+");
                    var devType = HttpUtility.UrlDecode(urlParams.FirstOrDefault(p => p.StartsWith(Const.Strings.AppParams.URL_DEVICETYPE)).Substring(Const.Strings.AppParams.URL_DEVICETYPE.Length));
                    // A link for another device type ends the process after the message, before
                    // any other instance is touched.
                    if (devType != Const.Strings.AppParams.URL_DEVICETYPE_IXNERO)
                    {
                        var dWnd = OpenDummyWindow();
                        System.Windows.MessageBox.Show(string.Format(Velrovo.IXNERO.UI.Properties.Resources.WrongDeviceType, Brandings.ProductName), Brandings.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                        dWnd.Close();
                        skipShutdown = true;
                        Shutdown();
                        return;
                    }

                    try
                    {
                        // Other instances are killed so the link can provision this one.
                        // WaitForExit makes sure each one is gone before startup goes on.
                        runningInstances.ForEach(x =>
                        {
                            if (x.Id != Process.GetCurrentProcess().Id)
                            {
                                x.Kill();
                                x.WaitForExit();
                            }
                        });

                    }
                    catch (Exception tmpEx)
                    {
                        Log.Fatal("Error stopping running application.", logContext, exception: tmpEx);
                        ToolboxApp.AppProcess.BringToFront("");
                        var dWnd = OpenDummyWindow();
                        System.Windows.MessageBox.Show(Velrovo.IXNERO.UI.Properties.Resources.AskForShutdown, Brandings.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        dWnd.Close();
                        skipShutdown = true;
                        Shutdown();
                        return;
                    }
                }
                else
                {
                    if (clArgs.ToString().StartsWith(Const.Strings.AppParams.CALLTO_PREFIX) || clArgs.ToString().StartsWith(Const.Strings.AppParams.TEL_PREFIX))
                    {
                        //Application was started over callto or tel protocol handler
                        //Get callto number
                        Log.Info($"Application started with callto or tel handler. Parameter={clArgs}");
                        // Removes both prefixes and encoded spaces, then turns an international
                        // "00" prefix into "+". For example, "0049%20301234" becomes "0049301234"
                        // and then "+49301234". Only a leading "00" is changed.
                        CallToNumber = clArgs.ToString().Replace(Const.Strings.AppParams.CALLTO_PREFIX, "").Replace(Const.Strings.AppParams.TEL_PREFIX, "").Replace("%20", "");
                        if (CallToNumber.StartsWith("00"))
                        {
                            CallToNumber = "+" + CallToNumber.Substring(2);
                        }
                    }

                    // With another instance running, a number is handed to it over the pipe and
                    // this process exits. Without a number, the RESTARTAPP flag lets this start go
                    // on once and clears the flag. Otherwise the other instance is brought to the
                    // front.
                    if (runningInstances.Length > 1)
                    {
                        if (!string.IsNullOrEmpty(CallToNumber))
                        {
                            CallNumberInRunningApp();
                            BringToFrontAndExit();
                            return;
                        }
                        else if (Settings.Instance.GetBool(SettingNames.RESTARTAPP, false))
                        {
                            Settings.Instance.SetValue(SettingNames.RESTARTAPP, false, true);
                        }
                        else
                        {
                            BringToFrontAndExit();
                            return;
                        }
                    }
                }

                if (clArgs.Exists("u"))
                {
                    UninstallMode = true;
                    var tmpDummy = OpenDummyWindow();

                    // Data is deleted silently only when "d" is also given. A silent uninstall
                    // without "d" keeps the data, and an interactive one asks the user.
                    if (((silent && deleteData)) || ((!silent && MessageBox.Show(Velrovo.IXNERO.UI.Properties.Resources.DeleteSettings, Brandings.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)))
                    {
                        DeleteAppData();
                    }
                    tmpDummy.Close();
                    // Shutdown does not end OnStartup, so the uninstaller below is still started.
                    // The return keeps HandleStartup from running.
                    Shutdown();
                    var uninstallerPath = Path.Combine(ToolboxApp.Assemblies.Exe.Folder, "IxnoTec.exe");
                    if (File.Exists(uninstallerPath))
                    {
                        // The uninstaller runs hidden, and a failure to start it is ignored.
                        ProcessStartInfo startInfo = new ProcessStartInfo(uninstallerPath)
                        {
                            WindowStyle = ProcessWindowStyle.Hidden,
                            CreateNoWindow = true
                        };
                        try
                        {
                            Process.Start(startInfo);
                        }
                        catch
                        {
                        }
                    }

                    return;
                }
            }
            catch (Exception ex)
            {
                // Catches any malformed link or command line, as well as instance handling errors,
                // and exits without touching the business layer.
                Log.Fatal("Error starting up application.", logContext, exception: ex);
                var dWnd = OpenDummyWindow();
                System.Windows.MessageBox.Show(Velrovo.IXNERO.UI.Properties.Resources.AppError, Brandings.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                dWnd.Close();
                skipShutdown = true;
                Shutdown();
                return;
            }

            try
            {
                Log.Instance.RemoveAppender(tmpAppender);
                // LAST_SHUTDOWN_OK defaults to true, so a first run is not seen as a crash. The
                // check also needs a provisioned identity and a start that did not come through a
                // link.
                if (!Settings.Instance.GetBool(SettingNames.LAST_SHUTDOWN_OK, true)
                    && Identity.ProvisionedIdentity != null)
                {
                    if (string.IsNullOrEmpty(ClickedURL))
                    {
                        try
                        {
                            CommunicationControl.LoadEventLog();
                            if (CommunicationControl.EventLogEntries.Count() != 0)
                            {
                                //Send to server
                                foreach (var item in CommunicationControl.EventLogEntries)
                                {
                                    // Each event log entry is sent as its own exception carrying
                                    // only the message. Each capture passes through the BeforeSend
                                    // callback.
                                    SentrySdk.CaptureException(new ApplicationException(item.Message));
                                }

                                //Ask for sending a crash mail
                                var dWnd = OpenDummyWindow();
                                var tmpRes = System.Windows.MessageBox.Show(Velrovo.IXNERO.UI.Properties.Resources.AppCrashed, Brandings.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Error);
                                if (tmpRes == MessageBoxResult.Yes)
                                {
                                    // The logger is configured before the crash mail is built.
                                    CommunicationControl.ConfigureLogger();
                                    var mailGen = new MailGenerator();
                                    mailGen.GenerateCrashMail(Identity.ProvisionedIdentity);
                                }
                                // The dummy window is not closed here but only when
                                // CloseDummyWindow fires, and then through the dispatcher, so the
                                // first real window is open before it closes.
                                CommunicationControl.CloseDummyWindow += (s, ev) =>
                                {
                                    dWnd.Dispatcher.BeginInvoke(new Action(dWnd.Close));
                                };
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("A crash occured but the eventlog cannot be read out.", logContext, exception: ex);
                        }
                    }
                }

                SplashScreen.Show(false);

                // The flag is cleared now and set back to true only in OnExit on a normal exit. A
                // process that dies in between is therefore reported as a crash on the next start.
                Settings.Instance.SetValue(SettingNames.LAST_SHUTDOWN_OK, false, true);
                Settings.Instance.SetValue(SettingNames.LAST_STARTUP_TIME, DateTime.Now.Ticks, true);
                CommunicationControl.StartBusinessLayer();
            }
            catch (Exception ex)
            {
                // The event log appender is added again because the business layer failed to
                // start.
                Log.Instance.AddAppender(tmpAppender);
                Log.Fatal("Error starting up businesslayer.", logContext, exception: ex);
                var dWnd = OpenDummyWindow();
                // ex.Message is appended to the message box text after a blank line.
                System.Windows.MessageBox.Show(Velrovo.IXNERO.UI.Properties.Resources.AppError + "\r\n\r\n" + ex.Message, Brandings.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                dWnd.Close();
                skipShutdown = true;
                Shutdown();
                return;
            }
            // Reached only when none of the paths above returned early.
            HandleStartup();
        }

        private void HandleStartup()
        {
            // Stays null here, and OpenProvisionedWindow creates the tray after login when it is
            // needed.
            SystemTray? mainSystray = null;

            if (UninstallMode)
            {
                Application.Current.Shutdown();
                return;
            }

            if (!string.IsNullOrEmpty(ClickedURL))
            {
                // A link that has not been used yet starts a new identity with the parsed values
                // filled into the login fields. Earlier accounts are reset and the new identity
                // logs in with the token.
                if (!CommunicationControl.LinkAlreadyUsed(ClickedURL))
                {
                    Log.Debug($"App started via click on provisioning-link. Server={ParsedServer}; UserName={ParsedUserName}; HotdeskingId={ParsedHotdeskingId};", tag: Tag.Connection);
                    Log.Debug("Clicked URL=" + ClickedURL.Split('?')[0] + ";", tag: Tag.Connection);
                    var tmpNewIdentity = new Identity();
                    tmpNewIdentity.IsConnecting = true; //Preven indentity window from create auto provisioned client
                    IdentityWindow? tmpWindow = new IdentityWindow(tmpNewIdentity);
                    tmpWindow.Show();
                    tmpWindow.LoginControl.TextBoxUserName.Text = ParsedUserName;
                    tmpWindow.LoginControl.TextBoxServer.Text = ParsedServer;
                    tmpWindow.LoginControl.TextBoxHotDeskingId.Text = ParsedHotdeskingId;
                    tmpWindow.LoginControl.ChkHotDesking.IsChecked = !string.IsNullOrEmpty(ParsedHotdeskingId);
                    // The old identity is captured before the reset calls below, so the failure
                    // handler can reopen it.
                    var tmpOldIdentity = Identity.ProvisionedIdentity;
                    tmpNewIdentity.ResetProvisioning();

                    Log.Debug("Deactivating previous used account(s).", tag: Tag.Connection);
                    DBCleaner.Instance.ResetAll();
                    
                    // On success the link is recorded as used, so clicking it again goes to the
                    // else branch. On failure the user is asked on the UI thread.
                    tmpNewIdentity.LoginFinished += (s, e) =>
                    {
                        if (e.Success)
                        {
                            CommunicationControl.MarkLinkAsClicked(ClickedURL);
                            return;
                        }

                        SafeInvoke.InvokeMethod(() =>
                        {
                            
                            var tmpMessageResult = System.Windows.MessageBox.Show(Velrovo.IXNERO.UI.Properties.Resources.InvalidLink, Brandings.ProductName, MessageBoxButton.OKCancel);
                            bool returnedToOldProvisioning = false;
                            if (tmpMessageResult == MessageBoxResult.OK && tmpOldIdentity != null)
                            {
                                returnedToOldProvisioning = true;
                                new IdentityWindow(tmpOldIdentity).Show();
                            }

                            // Only when the user chooses OK and an old identity exists are the new
                            // window and identity dropped. Otherwise the new window stays open.
                            if (returnedToOldProvisioning)
                            {
                                Log.Debug("Started with invalid link. Closing application and restarting with last known provisioning.", tag: Tag.Connection);
                                tmpWindow.Close();
                                tmpNewIdentity.Dispose();
                            }
                        }, Current?.MainWindow);
                    };
                    // Called after the handler is attached, so the result is not missed.
                    tmpNewIdentity.Login(ParsedToken);
                    return;
                }
                else
                {
                    // If the same provisioning URL is clicked again, just proceed with normal startup by login into the provisioned identity
                    Log.Warn("App was started by clicking a provisioning-link that was already used before. Starting provisioned account.", tag: Tag.Connection);
                }
            }
            bool showLogin = true;
            if (Identity.ProvisionedIdentity != null)
            {
                showLogin = false;
                OpenProvisionedWindow(Identity.ProvisionedIdentity, mainSystray);
            }

            if (showLogin)
            {
                new IdentityWindow(new Identity()).Show();
            }
        }

        /// <summary>
        /// Opens the operator screen or an identity window for an already provisioned identity,
        /// then logs in automatically. The OperatorViewModel gets the identity itself for most of
        /// its service roles.
        /// </summary>
        private void OpenProvisionedWindow(Identity identity, SystemTray mainSystray)
        {
            IdentityWindow? tmpIdentityWindow = null;
            if (identity.IsOperatorMode)
            {
                // Open client window in operator mode
                var operatorViewModel = new OperatorViewModel(identity, identity, identity.EnvironmentManager, identity.TeamService, identity.PresenceService, identity, identity, identity.CallHistory, identity, identity.ActiveCallManager, identity.DndHandling, identity.DndHandling, identity.RoutesManager, SearchManager.Instance, identity.CallCenterTeams, identity, identity, identity.UserSettings, identity, identity, identity, identity.SetForward);
                var operatorScreen = new OperatorScreen(identity.EnvironmentManager, mainSystray);
                operatorScreen.DataContext = operatorViewModel;
                operatorScreen.Show();
            }
            else
            {
                // Open identity window
                tmpIdentityWindow = new IdentityWindow(identity);
                tmpIdentityWindow.Show();
            }

            var mainWindow = Current?.MainWindow;
            // The handler is attached before AutoLogin so a result raised during the call is not
            // missed.
            identity.LoginFinished += (s, e) =>
            {
                // The lambda assigns to the captured mainSystray parameter, so later LoginFinished
                // events see it as non-null and no second tray is created. No tray is created in
                // visible mode.
                if(!identity.IsVisibleMode && mainSystray == null)
                {
                    SafeInvoke.InvokeMethod(() =>
                    {
                        mainSystray = new SystemTray();
                        mainSystray.DataContext = identity;
                        mainSystray.Show();

                        // tmpIdentityWindow is null in operator mode. In the other mode the window
                        // is minimized while it still has a taskbar entry, and is only then
                        // removed from the taskbar.
                        if (tmpIdentityWindow != null)
                        {
                            tmpIdentityWindow.SystemTray = mainSystray;
                            tmpIdentityWindow.ShowInTaskbar = true;
                            tmpIdentityWindow.WindowState = WindowState.Minimized;
                            tmpIdentityWindow.ShowInTaskbar = false;
                        }

                    }, mainWindow);
                }
            };

            identity.AutoLogin();
        }

        /// <summary>
        /// Sends CallToNumber to the running instance over its named pipe on the local machine
        /// ("."). The message is a two-byte big-endian length followed by the UTF-16 little-endian
        /// text. For "+4930" the message is 10 bytes of text, so the bytes 0x00 and 0x0A are
        /// written first.
        /// </summary>
        private void CallNumberInRunningApp()
        {
            try
            {
                using (var pipeClient = new NamedPipeClientStream(".", CommunicationControl.CallToPipeName,
                PipeDirection.Out, PipeOptions.None, TokenImpersonationLevel.Impersonation))
                {
                    // Connect throws TimeoutException if no server answers within 500 ms. The
                    // catch below then shows PipeError.
                    pipeClient.Connect(500);
                    if (pipeClient.IsConnected)
                    {
                        var encoder = new UnicodeEncoding();
                        var bytes = encoder.GetBytes(CallToNumber);
                        var bytelength = bytes.Length;

                        pipeClient.WriteByte((byte)(bytelength / 256));
                        pipeClient.WriteByte((byte)(bytelength & 255));
                        pipeClient.Write(bytes, 0, bytelength);
                        pipeClient.Flush();
                    }
                    else
                    {
                        var dWnd = OpenDummyWindow();
                        System.Windows.MessageBox.Show(string.Format(Velrovo.IXNERO.UI.Properties.Resources.NotReady, Brandings.ProductName), Brandings.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                        dWnd.Close();
                    }
                }
            }
            catch (Exception tmpEx)
            {
                Log.Error("Exception caught opening pipe stream for callToHandler.", logContext, exception: tmpEx);
                var dWnd = OpenDummyWindow();
                System.Windows.MessageBox.Show(Velrovo.IXNERO.UI.Properties.Resources.PipeError, Brandings.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                dWnd.Close();
            }
        }

        /// <summary>
        /// Errors from BringToFront are ignored so that the process still exits.
        /// </summary>
        private void BringToFrontAndExit()
        {
            try
            {
                ToolboxApp.AppProcess.BringToFront("");
            }
            catch
            {
            }
            try
            {
                // skipShutdown keeps OnExit from stopping a business layer that this instance
                // never started. If Shutdown throws, the process kills itself.
                skipShutdown = true;
                Shutdown();
            }
            catch (Exception tmpEx)
            {
                //Something went wrong - restart and kill this process manually
                var dWnd = OpenDummyWindow();
                System.Windows.MessageBox.Show("Error shutting down app.\r\n" + tmpEx.ToString(), Brandings.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                try
                {
                    ToolboxApp.AppProcess.Suicide();
                }
                catch (Exception exSuicide)
                {
                    System.Windows.MessageBox.Show("Error killing process. Please stop Process in Taskmanager.\r\n" + exSuicide.ToString(), Brandings.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                dWnd.Close();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            // The business layer is stopped first, then the identity is disposed, and the clean
            // shutdown flag is written last. If an earlier step throws, the flag stays false and
            // the next start runs the crash check.
            if (!UninstallMode && !skipShutdown)
            {
                Log.Debug("Stopping BusinessLayer - good bye and have a nice day", logContext);
                CommunicationControl.StopBusinessLayer();
                Identity.ProvisionedIdentity?.Dispose();
                Settings.Instance.SetValue(SettingNames.LAST_SHUTDOWN_OK, true, true);
            }
        }

        /// <summary>
        /// Deletes the application folder and everything in it. A failure shows a message, and the
        /// uninstall goes on anyway.
        /// </summary>
        private void DeleteAppData()
        {
            try
            {
                if (Directory.Exists(Const.FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME))
                {
                    Directory.Delete(Const.FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME, true);
                }
            }
            catch (Exception)
            {
                var dWnd = OpenDummyWindow();
                System.Windows.MessageBox.Show(Velrovo.IXNERO.UI.Properties.Resources.AppDataDeleteError, Brandings.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                dWnd.Close();
            }
        }

        /// <summary>
        /// Creates a fully transparent 1x1 window at -1,-1 with no border and no taskbar entry.
        /// Callers open it around message boxes shown before a real window exists, and close it
        /// afterwards.
        /// </summary>
        public static Window OpenDummyWindow()
        {
            var tmpWindow = new Window();
            tmpWindow.Width = 1;
            tmpWindow.Height = 1;
            tmpWindow.Left = -1;
            tmpWindow.Top = -1;
            tmpWindow.WindowStyle = WindowStyle.None;
            tmpWindow.ShowInTaskbar = false;
            tmpWindow.Opacity = 0.0;
            tmpWindow.Show();
            return tmpWindow;
        }
    }
}
