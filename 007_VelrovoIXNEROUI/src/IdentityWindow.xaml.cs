using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.Resources;
using Velrovo.IXNERO.UI.Controls;
using Velrovo.IXNERO.UI.ViewModels;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.WpfHotkey;
using Velrovo.UniConnect.SearchEngine;
using static Velrovo.IXNERO.Resources.Const;
using LogTag = Velrovo.UniConnect.Logging.Tag;

namespace Velrovo.IXNERO.UI;

/// <summary>
/// The main window in normal mode. Until its identity is logged in it shows the login screen,
/// whose boxes are bound to the identity; then the dial box (search as you type, call with the
/// button or Enter), the dial pad, the call controls, the call centre, the call history with its
/// filter, the team with favourites and presence, and the voicemails. A login made here that
/// turns out to be an operator login opens the operator screen instead.
/// </summary>
public partial class IdentityWindow : PositionSaverWindow
{
    private const int SEARCH_DELAY_MILLIS = 300;
    private const int SEARCH_MIN_LENGTH = 2;

    private readonly Identity identity;
    private readonly MenuViewModel menuViewModel;
    private readonly PhoneCallsViewModel calls;
    private readonly WindowControl windowControl = new();
    private readonly ObservableCollection<ICallHistoryEntry> callHistory = [];
    private readonly object callHistoryLock = new();
    private readonly DispatcherTimer searchTimer;
    private readonly bool ownsTray;
    private HotkeyManager hotkeyManager;
    private SettingWindow settingWindow;
    private SettingsViewModel settingsViewModel;
    private ICallHistory joinedCallHistory;
    private bool allowClose;

    private SystemTray systemTray;

    /// <summary>
    /// The tray icon, once the login created one; closing the window then hides it in the tray.
    /// </summary>
    public SystemTray SystemTray
    {
        get => systemTray;
        set
        {
            systemTray = value;
            if (systemTray != null)
            {
                systemTray.BringToView += (s, e) => BringToView();
            }
        }
    }

    public IdentityWindow(Identity identity)
    {
        App.ApplyTheme(identity.ServerName);
        InitializeComponent();
        this.identity = identity;
        // A window opened for an identity without provisioning handles its first login itself
        // (tray, operator screen); App does that for a provisioned one.
        ownsTray = identity.Provisioning == null;
        DataContext = identity;
        Icon = Brandings.Icon;
        Title = Brandings.ProductName;

        menuViewModel = new MenuViewModel(identity);
        MenuControl.DataContext = menuViewModel;
        menuViewModel.OpenSettingsRequest += MenuViewModel_OpenSettingsRequest;
        menuViewModel.BringToview += (s, e) => BringToView();
        calls = new PhoneCallsViewModel(identity);
        CallsPanel.DataContext = calls;
        _ = new ClientJoins(identity, menuViewModel, () => SystemTray, this);

        BindingOperations.EnableCollectionSynchronization(callHistory, callHistoryLock);
        CallHistoryList.ItemsSource = callHistory;
        searchTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(SEARCH_DELAY_MILLIS) };
        searchTimer.Tick += SearchTimer_Tick;

        identity.LoginFinished += Identity_LoginFinished;
        ErrorReporter.Instance.ShowErrorMessage += ErrorReporter_ShowErrorMessage;
        try
        {
            App.SplashScreen.Close(TimeSpan.FromMilliseconds(150));
        }
        catch (Exception ex)
        {
            // A second window (the fallback after a failed link) finds it closed already.
            Log.Debug("Splash screen already closed.", tag: LogTag.UI, exception: ex);
        }
        if (identity.IsLoggedIn)
        {
            ShowLoggedIn();
        }
    }

    protected override Identity FindIdentity() => identity;

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        hotkeyManager = new HotkeyManager(this);
        hotkeyManager.StartHotkeyWatcher();
        hotkeyManager.HotkeyWatcher.Hotkey += (s, args) =>
        {
            var hotkey = args.ToUserDisplayString();
            if (hotkey == HotkeyManager.HotkeyResetWindowPositions)
            {
                BringToView();
            }
            calls.HandleHotkey(hotkey, BringToFront);
        };
    }

    private void ErrorReporter_ShowErrorMessage(object sender, ItemEventArgs<string> e)
    {
        SafeInvoke.InvokeMethod(() => MessageBox.Show(this, e.Item, Properties.Resources.ErrorOccured, MessageBoxButton.OK, MessageBoxImage.Warning), this);
    }

    #region login

    private void Identity_LoginFinished(object sender, LoginFinishedEventArgs e)
    {
        SafeInvoke.InvokeMethod(() =>
        {
            if (!e.Success)
            {
                // A provisioning link's failure is told by App.
                if (string.IsNullOrEmpty(App.ClickedURL) && IsVisible)
                {
                    MessageBox.Show(this, Properties.Resources.ErrorOccured, Brandings.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                return;
            }
            App.ApplyTheme(identity.ServerName);
            if (ownsTray && identity.IsOperatorMode)
            {
                // An operator login continues in the operator screen.
                allowClose = true;
                ((App)Application.Current).ShowOperatorScreen(identity);
                Close();
                return;
            }
            ShowLoggedIn();
            if (ownsTray && !identity.IsVisibleMode && SystemTray == null)
            {
                SystemTray = new SystemTray { DataContext = identity };
                SystemTray.Show();
                ShowInTaskbar = true;
                WindowState = WindowState.Minimized;
                ShowInTaskbar = false;
            }
        }, this);
    }

    /// <summary>
    /// Swaps the login screen for the main views over the services of the login.
    /// </summary>
    private void ShowLoggedIn()
    {
        LoginControl.Visibility = Visibility.Collapsed;
        MainPanel.Visibility = Visibility.Visible;
        CallHistoryTab.SetCallHistory(identity);
        if (identity.CallCenterTeams != null)
        {
            CallCenter.FillSelection(identity);
            identity.CallCenterTeams.TeamsChanged += (s, e) => SafeInvoke.InvokeMethod(() => CallCenter.FillSelection(identity), this);
            identity.CallCenterTeams.TeamBookStateChanged += (s, e) => SafeInvoke.InvokeMethod(() => CallCenter.FillSelection(identity), this);
        }
        if (identity.TeamService != null && identity.PresenceService != null)
        {
            TeamTab.DataContext = new TeamViewModel(identity, windowControl);
        }
        if (identity.CallHistory != null)
        {
            VoiceMailTab.DataContext = new VoiceMailsViewModel(identity.CallHistory, identity, identity.UserSettings);
            JoinCallHistory(identity.CallHistory);
        }
        App.DialCallToNumber(identity);
    }

    private void JoinCallHistory(ICallHistory history)
    {
        if (joinedCallHistory == history)
        {
            return;
        }
        joinedCallHistory = history;
        history.CallHistoryChanged += (s, e) => FillCallHistory(e.ItemList, e.Flags);
        FillCallHistory(history.GetCallHistory(), 0);
    }

    private void FillCallHistory(System.Collections.Generic.IEnumerable<ICallHistoryEntry> entries, int flags)
    {
        OperatorViewModel.FillCallHistory(callHistory, callHistoryLock, entries, flags, entry => entry);
    }

    #endregion

    #region dialling and search

    private void BtnCall_Click(object sender, RoutedEventArgs e) => Call();

    private void CmbContact_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            Call();
            e.Handled = true;
        }
    }

    private void Call()
    {
        var number = cmbContact.Text.Trim();
        if (number.Length == 0 || !identity.IsLoggedIn)
        {
            return;
        }
        Log.Info($"Calling from the dial box: number=\"{number}\";", tag: LogTag.Dialing);
        Task.Run(() => identity.InitiateCall(number));
        cmbContact.Text = "";
    }

    /// <summary>
    /// Dials the voice box of the SIP account.
    /// </summary>
    public void CallVoiceBox()
    {
        var voiceBox = identity.Accounts.OfType<SipAccount>().FirstOrDefault()?.VoiceBoxNumber;
        if (!string.IsNullOrEmpty(voiceBox))
        {
            Task.Run(() => identity.InitiateCall(voiceBox));
        }
    }

    private void CmbContact_TextChanged(object sender, TextChangedEventArgs e)
    {
        searchTimer.Stop();
        searchTimer.Start();
    }

    /// <summary>
    /// Searches all engines for the dial box's text (not for a number) and lists the results by
    /// engine, each result with its presence where it is a colleague.
    /// </summary>
    private void SearchTimer_Tick(object sender, EventArgs e)
    {
        searchTimer.Stop();
        var text = cmbContact.Text.Trim();
        SearchResults.Children.Clear();
        if (text.Length < SEARCH_MIN_LENGTH || RegularExpressions.PhoneNumberRegex.IsMatch(text) || !identity.IsLoggedIn)
        {
            return;
        }
        Tabs.SelectedItem = SearchTab;
        Task.Run(() => SearchManager.Instance.Search(text, true, groupedByEngine: true, resultType: typeof(Contact)).ToList())
            .ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Log.Error("Search failed.", tag: LogTag.SearchEngine, exception: t.Exception);
                    return;
                }
                ShowSearchResults(text, t.Result);
            }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    private void ShowSearchResults(string text, System.Collections.Generic.List<ISearchResult> results)
    {
        if (cmbContact.Text.Trim() != text)
        {
            return;
        }
        SearchResults.Children.Clear();
        foreach (var group in results.GroupBy(r => r.SearchEngineName))
        {
            var groupControl = new SearchResultGroup();
            groupControl.Header.Text = group.Key;
            foreach (var result in group)
            {
                // The item reads its favourite state when it is loaded.
                var item = new SearchResultItem(identity, windowControl) { DataContext = result };
                groupControl.Items.Children.Add(item);
            }
            SearchResults.Children.Add(groupControl);
        }
    }

    #endregion

    #region team

    private void TeamMember_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (sender is FrameworkElement element && element.DataContext is TeamMemberViewModel member)
        {
            var menu = member.GetContextMenu();
            menu.PlacementTarget = element;
            menu.IsOpen = true;
            e.Handled = true;
        }
    }

    private void TeamMember_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is FrameworkElement element && element.DataContext is TeamMemberViewModel member && member.CallCommand.CanExecute(null))
        {
            member.CallCommand.Execute(null);
        }
    }

    #endregion

    #region windows

    private void MenuViewModel_OpenSettingsRequest(object sender, EventArgs e)
    {
        if (settingWindow != null)
        {
            settingWindow.WindowState = WindowState.Normal;
            settingWindow.Activate();
            return;
        }
        settingsViewModel ??= new SettingsViewModel(identity.UserSettings, (IApplication)Application.Current, null);
        settingWindow = new SettingWindow(hotkeyManager, (MenuViewModel)sender, SystemTray) { DataContext = settingsViewModel };
        settingWindow.Closed += (s, ev) => settingWindow = null;
        settingWindow.Show();
    }

    private void BringToView()
    {
        var workArea = SystemParameters.WorkArea;
        Left = (workArea.Width - Width) / 2 + workArea.Left;
        Top = (workArea.Height - Height) / 2 + workArea.Top;
    }

    private void BringToFront()
    {
        ShowInTaskbar = true;
        WindowState = WindowState.Normal;
        Activate();
        Topmost = true;
        Topmost = false;
    }

    /// <summary>
    /// With a tray icon the window only hides; the client ends from the tray or the menu.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        if (!allowClose && SystemTray != null && !Dispatcher.HasShutdownStarted)
        {
            e.Cancel = true;
            WindowState = WindowState.Minimized;
            ShowInTaskbar = false;
            return;
        }
        base.OnClosing(e);
    }

    protected override void OnClosed(EventArgs e)
    {
        identity.LoginFinished -= Identity_LoginFinished;
        calls.Dispose();
        ErrorReporter.Instance.ShowErrorMessage -= ErrorReporter_ShowErrorMessage;
        settingWindow?.Close();
        base.OnClosed(e);
    }

    #endregion
}
