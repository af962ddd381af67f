using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.Net.Services.CalendarService;
using Velrovo.Net.Services.PresenceService;
using Velrovo.Net.Services.TeamServices;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Crown.Model.Json;
using Velrovo.UniConnect.Logging;
using static Velrovo.IXNERO.Resources.Const;
using CalendarServiceImpl = Velrovo.Net.Services.CalendarService.CalendarService;
using OutlookCalendar = Velrovo.Net.Services.CalendarService.OutlookCalendar.OutlookCalendar;
using PresenceServiceImpl = Velrovo.Net.Services.PresenceService.PresenceService;
using TeamServiceImpl = Velrovo.Net.Services.TeamServices.TeamService;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// The phone-system server's services of the identity: created once per login over the logged-in
/// API (StartCrownServices), stopped at logout (StopCrownServices).
/// </summary>
public partial class Identity : ICallNotesManager, IVoiceMails, IProfileHandling, ICallRecordingDetection
{
    private const string TEAM_DATABASE_FILENAME = "team.db";
    private const string TEAM_CSV_FILENAME = "team.csv";

    private CrownLists crownLists;
    private CrownPresenceSource crownPresenceSource;
    private CrownDndHandling crownDndHandling;
    private CrownRoutes crownRoutes;
    private CrownCallCenter crownCallCenter;
    private CrownActiveCalls crownActiveCalls;
    private CrownCallHistory crownCallHistory;

    public IDndHandling DndHandling { get; private set; }
    public IRouteHandling RoutesManager { get; private set; }
    public ISetForward SetForward { get; private set; }
    public ICallCenterTeams CallCenterTeams { get; private set; }
    public IActiveCallManager ActiveCallManager { get; private set; }
    public ICallHistory CallHistory { get; private set; }
    public IPresenceService PresenceService { get; private set; }
    public ITeamService TeamService { get; private set; }
    public ICallRecordingDetection CallRecordingDetection => this;
    /// <summary>
    /// The calendar that sets DND during appointments; null unless ENABLE_CALENDARSERVICE is set.
    /// </summary>
    public ICalendarService Calendar { get; private set; }

    public event EventHandler ProfilesChanged;

    /// <summary>
    /// Filters the shown call history: (true, false) all calls, (false, false) missed calls,
    /// (true, true) calls over the person's own routes.
    /// </summary>
    public void CallHistorySwitchMissedAll(bool all, bool personal) => crownCallHistory?.SetFilter(all, personal);

    public void SaveCallNotes(string callId, string callJournalId, string note) => crownActiveCalls?.SaveCallNotes(callId, callJournalId, note);

    public string DownloadVoiceMail(long voiceMailId, long deviceId) => crownCallHistory?.DownloadVoiceMail(voiceMailId, deviceId);

    public void DeleteVoiceMail(long voiceMailId, long deviceId) => crownCallHistory?.DeleteVoiceMail(voiceMailId, deviceId);

    public IEnumerable<IProfileInfo> GetProfiles() => crownRoutes?.GetProfiles() ?? [];

    public void SetProfile(string profileId) => crownRoutes?.SetProfile(profileId);

    public bool HasNumberRecording(string phoneNumber) => crownRoutes?.HasNumberRecording(phoneNumber) ?? false;

    /// <summary>
    /// The person's own phone devices, of which CTI mode uses the one CTI_DEVICEID names.
    /// </summary>
    public List<Velrovo.UniConnect.Crown.ApiObjects.Device> OwnDevices => crownLists?.OwnDevices ?? [];

    /// <summary>
    /// Stores a call the app made or took in the call history (for the calls side). The server's
    /// record of the call replaces it once the server lists it.
    /// </summary>
    internal void AddCallToHistory(string callId, string phoneNumber, string name, bool isIncoming, bool isAnswered, DateTime start, DateTime end)
    {
        crownCallHistory?.AddCallToHistory(callId, phoneNumber, name, isIncoming, isAnswered, start, end);
    }

    partial void StartCrownServices()
    {
        // A login over a running one replaces its services.
        StopCrownServices();
        var core = CrownApi.ApiCore;
        if (CrownId == null)
        {
            Log.Warn("The provisioning names no person; the phone-system services follow person 0.", tag: Tag.Crown);
        }
        crownLists = new CrownLists(core, CrownId ?? 0, SipUsername);
        crownPresenceSource = new CrownPresenceSource(crownLists);
        crownDndHandling = new CrownDndHandling(crownLists, () => crownPresenceSource.MonitoredPersons);
        crownPresenceSource.MonitoringChanged += (s, e) => crownDndHandling.ScheduleDelivery();
        crownRoutes = new CrownRoutes(crownLists);
        crownRoutes.ProfilesChanged += (s, e) => ProfilesChanged?.Invoke(this, e);
        crownCallCenter = new CrownCallCenter(crownLists);
        crownActiveCalls = new CrownActiveCalls(crownLists);
        crownCallHistory = new CrownCallHistory(this, crownLists);

        DndHandling = crownDndHandling;
        RoutesManager = crownRoutes;
        SetForward = new CrownForwarding(crownLists);
        CallCenterTeams = crownCallCenter;
        ActiveCallManager = crownActiveCalls;
        CallHistory = crownCallHistory;
        PresenceService = new PresenceServiceImpl([crownPresenceSource]);

        crownLists.Start();

        var teamService = new TeamServiceImpl(
            new CrownTeamFetcher(Provisioning.SERVER, () => core.AuthToken, Path.Combine(FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME, TEAM_CSV_FILENAME)),
            new AvatarDownloader(),
            Path.Combine(FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME, TEAM_DATABASE_FILENAME));
        TeamService = teamService;
        _ = LoadTeamAsync(teamService);

        if (Settings.Instance.GetBool(SettingNames.ENABLE_CALENDARSERVICE, false))
        {
            Calendar = new CalendarServiceImpl(new OutlookCalendar());
            crownDndHandling.AttachCalendar(Calendar);
            Calendar.Start();
        }
        Log.Info("Phone-system services started.", tag: Tag.Crown);
    }

    /// <summary>
    /// Shows the stored team at once, then fetches it from the server.
    /// </summary>
    private static async Task LoadTeamAsync(ITeamService teamService)
    {
        try
        {
            await teamService.LoadTeamAsync();
            await teamService.FetchTeamAsync(true);
        }
        catch (Exception ex)
        {
            Log.Error("Error loading the team.", tag: Tag.Team, exception: ex);
        }
    }

    partial void StopCrownServices()
    {
        Calendar?.Dispose();
        Calendar = null;
        crownLists?.Dispose();
        crownDndHandling?.Dispose();
        crownPresenceSource?.Dispose();
        crownRoutes?.Dispose();
        crownCallCenter?.Dispose();
        crownActiveCalls?.Dispose();
        crownCallHistory?.Dispose();
        TeamService?.Dispose();
        crownLists = null;
        crownDndHandling = null;
        crownPresenceSource = null;
        crownRoutes = null;
        crownCallCenter = null;
        crownActiveCalls = null;
        crownCallHistory = null;
        DndHandling = null;
        RoutesManager = null;
        SetForward = null;
        CallCenterTeams = null;
        ActiveCallManager = null;
        CallHistory = null;
        PresenceService = null;
        TeamService = null;
    }
}
