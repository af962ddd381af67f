using System;
using System.Collections.Generic;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.Net.Services.PresenceService;
using Velrovo.Net.Services.TeamServices;
using Velrovo.UniConnect.Crown.Model.Json;

namespace Velrovo.IXNERO.BusinessLayer;

// SKELETON (issue 12): the phone-system server's services of the identity.
public partial class Identity : ICallNotesManager, IVoiceMails, IProfileHandling, ICallRecordingDetection
{
    public IDndHandling DndHandling { get; private set; }
    public IRouteHandling RoutesManager { get; private set; }
    public ISetForward SetForward { get; private set; }
    public ICallCenterTeams CallCenterTeams { get; private set; }
    public IActiveCallManager ActiveCallManager { get; private set; }
    public ICallHistory CallHistory { get; private set; }
    public IPresenceService PresenceService { get; private set; }
    public ITeamService TeamService { get; private set; }
    public ICallRecordingDetection CallRecordingDetection => this;

    public event EventHandler ProfilesChanged;

    public void CallHistorySwitchMissedAll(bool all, bool personal) => throw new NotImplementedException();
    public void SaveCallNotes(string callId, string callJournalId, string note) => throw new NotImplementedException();
    public string DownloadVoiceMail(long voiceMailId, long deviceId) => throw new NotImplementedException();
    public void DeleteVoiceMail(long voiceMailId, long deviceId) => throw new NotImplementedException();
    public IEnumerable<IProfileInfo> GetProfiles() => throw new NotImplementedException();
    public void SetProfile(string profileId) => throw new NotImplementedException();
    public bool HasNumberRecording(string phoneNumber) => throw new NotImplementedException();

    partial void StartCrownServices()
    {
    }

    partial void StopCrownServices()
    {
    }
}
