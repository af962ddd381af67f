/*
 * Main operator window. Besides loading its XAML, it ties the environment's shutdown, the error
 * reporter, hotkeys, the system tray and the view model's requests to window actions. The
 * constructor wires shutdown and error display. OnSourceInitialized does the wiring that needs the
 * OperatorViewModel DataContext, starts hotkeys and builds a pop-up handler for each successful
 * login. Pressing close only minimizes the window unless allowClose has been set by the shutdown
 * handler or by the installer check in OnClosing. OnClosed disposes the pop-up handler and view
 * model and unsubscribes from the error reporter.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.Resources;
using static Velrovo.IXNERO.Resources.Const;
using Velrovo.IXNERO.UI.ViewModels;
using Velrovo.Net.Services.PresenceService;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.WpfHotkey;
using Velrovo.UniConnect.Logging;
using Forms = System.Windows.Forms;
using Settings = Velrovo.IXNERO.BusinessLayer.Settings;

namespace Velrovo.IXNERO.UI
{
    public partial class OperatorScreen : PositionSaverWindow
    {
        /// <summary>
        /// Created in OnSourceInitialized and also passed to each SettingWindow, so it is null
        /// before then.
        /// </summary>
        private HotkeyManager hotkeyManager;
        /// <summary>
        /// Set only by the shutdown handler or by the installer check; while false, OnClosing
        /// cancels the close and minimizes.
        /// </summary>
        private bool allowClose;
        /// <summary>
        /// At most one settings window exists; it is cleared on its Closed event so the next
        /// request builds a new one.
        /// </summary>
        private SettingWindow settingWindow;
        private readonly SystemTray _systemTray;
        /// <summary>
        /// Replaced on each successful login and disposed before replacement and when the window
        /// closes.
        /// </summary>
        private PopupHandler popupHandler;

        public OperatorScreen(IEnvironmentManager environmentManager, SystemTray systemTray)
        {
            InitializeComponent();
            Icon = Brandings.Icon;
            Title = Brandings.ProductName;
            _systemTray = systemTray;


            // allowClose is set before Close so OnClosing lets the close through instead of
            // minimizing.
            environmentManager.ShuttingDown += (s, e) =>
            {
                SafeInvoke.InvokeMethod(() =>
                {
                    allowClose = true;
                    settingWindow?.Close();
                    Application.Current.Shutdown();
                    Close();
                }, this);
            };

            App.SplashScreen.Close(TimeSpan.FromMilliseconds(150));

            // Unsubscribed in OnClosed, so the reporter stops calling into a closed window.
            ErrorReporter.Instance.ShowErrorMessage += Instance_ShowErrorMessage;
        }

        private void Instance_ShowErrorMessage(object sender, ItemEventArgs<string> e)
        {
            SafeInvoke.InvokeMethod(() =>
            {
                MessageBox.Show(this, e.Item, Properties.Resources.ErrorOccured, MessageBoxButton.OK, MessageBoxImage.Warning);
            }, this);
        }

        /// <summary>
        /// Runs once the window's handle exists; DataContext must already be an OperatorViewModel,
        /// or the casts below throw.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            hotkeyManager = new HotkeyManager(this);
            hotkeyManager.StartHotkeyWatcher();
            hotkeyManager.HotkeyWatcher.Hotkey += HotkeyWatcher_Hotkey;

            ((OperatorViewModel)DataContext).MenuViewModel.OpenSettingsRequest += MenuViewModel_OpenSettingsRequest;
            ((OperatorViewModel)DataContext).BringToFront += OperatorScreen_BringToFront;
            ((OperatorViewModel)DataContext).MenuViewModel.BringToview += (s, a) => BringToView();
            // The tray is optional; without it, only the menu can re-centre the window.
            if (_systemTray != null)
            {
                _systemTray.BringToView += (s, a) => BringToView();
            }

            // The ringing screen, the chat windows and the controls' events join the identity;
            // the pick-up pop-ups start with each login (they need its services).
            var operatorViewModel = (OperatorViewModel)DataContext;
            App.ApplyTheme(operatorViewModel.Identity.ServerName);
            // The tray is passed as a function, so it is read when needed rather than now.
            _ = new ClientJoins(operatorViewModel.Identity, operatorViewModel.MenuViewModel, () => _systemTray, this);
            // The handler is subscribed before the IsLoggedIn check, so a login already done is
            // caught below and later logins come through the event.
            operatorViewModel.Identity.LoginFinished += (s, a) =>
            {
                if (a.Success)
                {
                    SafeInvoke.InvokeMethod(() => StartPopupHandler(operatorViewModel), this);
                }
            };
            if (operatorViewModel.Identity.IsLoggedIn)
            {
                StartPopupHandler(operatorViewModel);
            }

            // OnStateChanged stores -1 under this key, formed with the type name, when the window
            // is maximized, so a maximized window reopens maximized.
            if (Settings.Instance.GetDouble(String.Format(SettingNames.SAVED_WINDOWWIDTH, GetType().Name)) == -1)
                WindowState = WindowState.Maximized;

            base.OnSourceInitialized(e);
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);

            if (WindowState == WindowState.Maximized)
                Settings.Instance.SetValue(String.Format(SettingNames.SAVED_WINDOWWIDTH, GetType().Name), -1);
        }

        /// <summary>
        /// Centres the window in the work area without changing WindowState; for example, with a
        /// 1920x1040 area at 0,0 and an 800x600 window, Left is 560 and Top is 220.
        /// </summary>
        private void BringToView()
        {
            var workArea = SystemParameters.WorkArea;

            Left = (workArea.Width - this.Width) / 2 + workArea.Left;
            Top = (workArea.Height - this.Height) / 2 + workArea.Top;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            try
            {
                int mySession = Process.GetCurrentProcess().SessionId; //Es kann mehrere Instanzen desselben Programms geben, die eigentlich verschiedene Programme sind. Sie werden aber als eines erkannt und unterscheiden sich nur in der SessionId.

                // Uses |= so a true set by shutdown is kept; an msiexec process in this session
                // whose window title holds the executable's name also lets the window close.
                allowClose |=
                    Process.GetProcesses()
                        .Any(p => p.SessionId == mySession
                             && p.ProcessName == "msiexec"
                             && p.MainWindowTitle.Contains(Platform.Toolbox.App.Assemblies.Exe.Name));

                if (allowClose)
                {
                    Log.Debug("Closing application", tag: Velrovo.UniConnect.Logging.Tag.Application);
                    base.OnClosing(e);
                }
                else
                {
                    // The close is cancelled and the window minimized, so the application keeps
                    // running.
                    e.Cancel = true;
                    base.OnClosing(e);
                    Log.Debug("Minimizing OperatorWindow", tag: Velrovo.UniConnect.Logging.Tag.OperatorScreen);
                    WindowState = WindowState.Minimized;
                }
            }
            catch (Exception ex)
            {
                // If an exception occurs before e.Cancel is set, the close is not cancelled,
                // because Cancel starts false.
                Log.Debug($"Error Handling OnClosing: {ex}", tag: Velrovo.UniConnect.Logging.Tag.OperatorScreen);
            }
        }

        /// <summary>
        /// The sender must be a MenuViewModel, since the new SettingWindow receives it through a
        /// cast.
        /// </summary>
        private void MenuViewModel_OpenSettingsRequest(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (settingWindow == null)
                {
                    settingWindow = new SettingWindow(hotkeyManager, (MenuViewModel)sender, _systemTray);
                    settingWindow.DataContext = ((OperatorViewModel)DataContext).SettingsViewModel;
                    settingWindow.Closed += (s, ev) =>
                    {
                        settingWindow = null;
                    };
                    settingWindow.Show();
                }
                else
                {
                    // An existing window is restored, then set topmost and back again to raise it
                    // without leaving it on top.
                    settingWindow.WindowState = WindowState.Normal;
                    settingWindow.Topmost = true;
                    settingWindow.BringIntoView();
                    settingWindow.Topmost = false;
                }
            }));
        }

        private void OperatorScreen_BringToFront(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Setting Topmost on and off raises the window above others without keeping it
                // pinned.
                WindowState = WindowState.Maximized;

                Topmost = true;
                Topmost = false;
            }));
        }

        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
            }
        }

        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The reset hotkey re-centres the window here and is also passed to the view model, like
        /// every other hotkey.
        /// </summary>
        private void HotkeyWatcher_Hotkey(object sender, HotkeyEventArgs e)
        {
            var hotkeyUserString = e.ToUserDisplayString();

            if (hotkeyUserString == HotkeyManager.HotkeyResetWindowPositions)
                ResetWindow();

            if (DataContext is OperatorViewModel vm)
                vm.HandleHotkey(hotkeyUserString);
        }

        private void ResetWindow()
        {
            // Centres on the primary screen's working area; Height is a double, so for a height of
            // 1080 and a window of 600, Top is 240.
            Top = Forms.Screen.PrimaryScreen.WorkingArea.Height / 2 - (Height) / 2;
            Left = Forms.Screen.PrimaryScreen.WorkingArea.Width / 2 - (Width) / 2;
        }

        /// <summary>
        /// The pick-up pop-ups of the current login, as the monitor settings choose them.
        /// </summary>
        private void StartPopupHandler(OperatorViewModel viewModel)
        {
            // Only one handler is live at a time; the old one is disposed before a new login
            // builds another.
            popupHandler?.Dispose();
            popupHandler = null;
            var identity = viewModel.Identity;
            // Without DND handling or a team service, popupHandler stays null until a later login.
            if (identity.DndHandling == null || identity.TeamService == null)
            {
                return;
            }
            // A null CrownId is passed as -1.
            popupHandler = new PopupHandler(identity.TeamService, identity.ActiveCallManager, identity, identity.DndHandling, viewModel.AvatarCache, identity.CrownId ?? -1, identity.UserSettings);
        }

        protected override void OnClosed(EventArgs e)
        {
            // The pop-up handler is disposed before the view model whose identity it uses.
            popupHandler?.Dispose();
            (DataContext as OperatorViewModel)?.Dispose();
            ErrorReporter.Instance.ShowErrorMessage -= Instance_ShowErrorMessage;
            base.OnClosed(e);
        }

        protected override Identity FindIdentity() => null;
    }
}
