using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.IXNERO.UI.Command;
using Velrovo.Net.Services.PresenceService;
using Velrovo.Net.Services.TeamServices;
using Velrovo.UniConnect.SearchEngine;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// The operator screen: team and contacts, ringing and active calls, call history with its filter,
/// call centre, call notes, after-call time, own state with its selection list, profiles,
/// voicemails and the menu. The services of a login exist only once the identity logged in, so
/// the parts that need them are built (again) at every successful login from the identity's
/// services; the constructor's arguments for those services are not used.
/// </summary>
public class OperatorViewModel : BindableBase, IDisposable
{
    private readonly Identity identity;
    private readonly ICallService callService;
    private readonly ICallNotesManager callNotesManager;
    private readonly ISearchManager searchManager;
    private readonly IVoiceMails voiceMails;
    private readonly IProfileHandling profileHandling;
    private readonly IUserSettings userSettings;
    private readonly IMyselfPerson myself;
    private readonly ICrmService crmService;
    private readonly IThirdPartyConnector thirdPartyConnector;
    private readonly object callHistoryLock = new();
    private SettingsViewModel settingsViewModel;
    private bool allCalls = true;
    private bool personalCalls;

    /// <summary>
    /// The screen comes to front (a hotkey, the tray).
    /// </summary>
    public event EventHandler BringToFront;

    public OperatorViewModel(Identity identity, ICallService callService, IEnvironmentManager environmentManager, ITeamService teamService,
        IPresenceService presenceService, IChatService chatService, IScreenSharingService screenSharingService, ICallHistory callHistory,
        ICallNotesManager callNotesManager, IActiveCallManager activeCallManager, IDndHandling dndHandling, IDndHandling pickupHandling,
        IRouteHandling routeHandling, ISearchManager searchManager, ICallCenterTeams callCenterTeams, IVoiceMails voiceMails,
        IProfileHandling profileHandling, IUserSettings userSettings, IMyselfPerson myself, ICrmService crmService,
        IThirdPartyConnector thirdPartyConnector, ISetForward setForward)
    {
        this.identity = identity;
        this.callService = callService;
        this.callNotesManager = callNotesManager;
        this.searchManager = searchManager;
        this.voiceMails = voiceMails;
        this.profileHandling = profileHandling;
        this.userSettings = userSettings;
        this.myself = myself;
        this.crmService = crmService;
        this.thirdPartyConnector = thirdPartyConnector;

        BindingOperations.EnableCollectionSynchronization(CallHistory, callHistoryLock);
        MenuViewModel = new MenuViewModel(identity);
        Calls = new PhoneCallsViewModel(identity);
        WindowControl = new WindowControl();
        ShowAllCallsCommand = new RelayCommand(() => SwitchCallHistory(true, false));
        ShowMissedCallsCommand = new RelayCommand(() => SwitchCallHistory(false, false));
        ShowPersonalCallsCommand = new RelayCommand(() => SwitchCallHistory(true, true));

        identity.LoginFinished += Identity_LoginFinished;
        identity.ProfilesChanged += Identity_ProfilesChanged;
        identity.PropertyChanged += (s, e) =>
        {
            if (e.PropertyName == nameof(Identity.IsConnecting))
            {
                OnPropertyChanged(nameof(IsWaiting));
            }
        };
        if (identity.IsLoggedIn)
        {
            Connect();
        }
    }

    public Identity Identity => identity;
    public MenuViewModel MenuViewModel { get; }
    public SettingsViewModel SettingsViewModel => settingsViewModel ??= new SettingsViewModel(userSettings, (IApplication)Application.Current, null);
    public IWindowControl WindowControl { get; }
    public PhoneCallsViewModel Calls { get; }
    public IAvatarCache<string> AvatarCache { get; } = new AvatarCache<string>();

    /// <summary>
    /// The wait screen shows while the identity connects.
    /// </summary>
    public bool IsWaiting => identity.IsConnecting;

    public OperatorTeamViewModel Team { get; private set; }
    public MyStateViewModel MyState { get; private set; }
    public MultiSelectListViewModel Selection { get; } = new();
    public OperatorCallCenterViewModel CallCenter { get; private set; }
    public OperatorCallNotesViewModel CallNotes { get; private set; }
    public PostProcessViewModel PostProcess { get; private set; }
    public VoiceMailsViewModel VoiceMails { get; private set; }
    public ObservableCollection<OperatorCallHistoryItemViewModel> CallHistory { get; } = [];
    public ObservableCollection<MultiSelectListItemViewModel> Profiles { get; } = [];

    public bool AllCalls => allCalls && !personalCalls;
    public bool MissedCalls => !allCalls;
    public bool PersonalCalls => personalCalls;
    public RelayCommand ShowAllCallsCommand { get; }
    public RelayCommand ShowMissedCallsCommand { get; }
    public RelayCommand ShowPersonalCallsCommand { get; }

    private void Identity_LoginFinished(object sender, LoginFinishedEventArgs e)
    {
        if (e.Success)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(Connect));
        }
    }

    /// <summary>
    /// The identity's profiles live across logins, so they are followed once, not per login.
    /// </summary>
    private void Identity_ProfilesChanged(object sender, EventArgs e)
    {
        Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
        {
            FillProfiles();
            MyState?.Refresh();
        }));
    }

    /// <summary>
    /// Builds the parts over the services of the current login.
    /// </summary>
    private void Connect()
    {
        var team = identity.TeamService;
        var presence = identity.PresenceService;
        var dnd = identity.DndHandling;
        var routes = identity.RoutesManager;
        var teams = identity.CallCenterTeams;
        var history = identity.CallHistory;
        var activeCalls = identity.ActiveCallManager;
        if (team == null || presence == null || dnd == null || routes == null || teams == null || history == null || activeCalls == null)
        {
            // Logged in without the phone-system server's services (the server was not reached).
            Velrovo.Platform.Logging.Log.Warn("Operator views not built: the phone-system services are missing.", tag: Velrovo.UniConnect.Logging.Tag.OperatorScreen);
            return;
        }

        Team = new OperatorTeamViewModel(team, AvatarCache, presence, callService, searchManager, myself, WindowControl, identity.EnvironmentManager, crmService);
        Team.DrawTeamviewFromCache();
        MyState = new MyStateViewModel(dnd, routes, profileHandling, presence, myself, Selection, MenuViewModel.OpenStatusText);
        CallCenter = new OperatorCallCenterViewModel(teams);
        CallNotes = new OperatorCallNotesViewModel(callNotesManager, activeCalls);
        PostProcess = new PostProcessViewModel(dnd, teams);
        VoiceMails = new VoiceMailsViewModel(history, voiceMails, userSettings);
        history.CallHistoryChanged += (s, e) => FillCallHistory(e.ItemList, e.Flags);
        FillCallHistory(history.GetCallHistory(), 0);
        FillProfiles();
        OnPropertyChanged(null);
        App.DialCallToNumber(callService);
    }

    private void FillCallHistory(IEnumerable<ICallHistoryEntry> entries, int flags)
    {
        FillCallHistory(CallHistory, callHistoryLock, entries, flags, entry => new OperatorCallHistoryItemViewModel(entry, callService, thirdPartyConnector));
    }

    /// <summary>
    /// Puts the entries of a call-history change into a list, under the list's lock: flags 0
    /// (the whole history) replaces the list, other flags put the new entries at its top in their
    /// order.
    /// </summary>
    internal static void FillCallHistory<T>(IList<T> list, object listLock, IEnumerable<ICallHistoryEntry> entries, int flags, Func<ICallHistoryEntry, T> toItem)
    {
        lock (listLock)
        {
            if (flags == 0)
            {
                list.Clear();
            }
            int index = 0;
            foreach (var entry in entries ?? [])
            {
                var item = toItem(entry);
                if (flags == 0)
                    list.Add(item);
                else
                    list.Insert(index++, item);
            }
        }
    }

    private void FillProfiles()
    {
        Profiles.Clear();
        foreach (var profile in profileHandling.GetProfiles() ?? [])
        {
            var item = new MultiSelectListItemViewModel(profile.Id, null, profile.Name, false, false);
            item.SelectionChanged += (s, e) =>
            {
                profileHandling.SetProfile(profile.Id);
                MyState?.ProfileName = profile.Name;
                MyState?.Refresh();
            };
            Profiles.Add(item);
        }
    }

    private void SwitchCallHistory(bool all, bool personal)
    {
        allCalls = all;
        personalCalls = personal;
        identity.CallHistorySwitchMissedAll(all, personal);
        OnPropertyChanged(nameof(AllCalls));
        OnPropertyChanged(nameof(MissedCalls));
        OnPropertyChanged(nameof(PersonalCalls));
    }

    /// <summary>
    /// A global hotkey of the operator screen: the call hotkeys act on the calls.
    /// </summary>
    public void HandleHotkey(string hotkey)
    {
        Calls.HandleHotkey(hotkey, () => BringToFront?.Invoke(this, EventArgs.Empty));
    }

    public void Dispose()
    {
        identity.LoginFinished -= Identity_LoginFinished;
        identity.ProfilesChanged -= Identity_ProfilesChanged;
        Calls.Dispose();
    }
}
