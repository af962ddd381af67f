using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.ChatBase;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Protocol;
using Velrovo.IXNERO.Events;
using Velrovo.Net.Services.PresenceService;
using Velrovo.Net.Services.TeamServices;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip;
using Velrovo.UniConnect.Pjsip.Common;
using Velrovo.UniConnect.SearchEngine;
using Velrovo.UniConnect.SearchEngine.OutlookEngine;
using Velrovo.UniConnect.Zoom;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// Calls, contacts, chat, screen sharing and the connectors of the identity. Calls go through the
/// SIP account's engine (local, Citrix remote, or CTI over the phone-system server); the windows
/// hear of each ringing call through IncomingCall.
/// </summary>
public partial class Identity : IIdentity, ICallService, IChatService, IScreenSharingService, ICrmService, IThirdPartyConnector
{
    private readonly object callsLock = new();
    private readonly List<PhoneCall> phoneCalls = [];
    private readonly HashSet<long> callReminders = [];
    private readonly HashSet<string> hiddenTakeoverCalls = [];
    private readonly HashSet<string> zoomInvitees = new(StringComparer.OrdinalIgnoreCase);
    private List<PickupableCall> pickupableCalls = [];
    private ISipAccount callAccount;
    private CtiCallManager ctiManager;
    private ZoomConnector zoom;
    private PhoneStateSink phoneStateSink;
    private PhoneCall ringingCall;
    private EnvironmentManager environmentManager;
    private bool canTakeoverCall;

    /// <summary>
    /// Raised for a call that rings in, once its caller is resolved; the windows open the ringing
    /// screen for it.
    /// </summary>
    public event ItemEventHandler<IPhoneCall> IncomingCall;

    /// <summary>
    /// Raised once for a call the app places; the windows list it with the active calls.
    /// </summary>
    public event ItemEventHandler<IPhoneCall> OutgoingCall;

    public IEnvironmentManager EnvironmentManager
    {
        get
        {
            lock (callsLock)
            {
                return environmentManager ??= new EnvironmentManager(this);
            }
        }
    }

    public bool IsXmppOnline => XmppAccount?.IsConnected ?? false;

    /// <summary>
    /// The identity's calls that have not ended.
    /// </summary>
    public IReadOnlyList<IPhoneCall> PhoneCalls
    {
        get
        {
            lock (callsLock)
            {
                return phoneCalls.ToList();
            }
        }
    }

    public bool HasConference => SIP.Available && SIP.RuntimeMode != RuntimeMode.Cti && SIP.IsConferenceActive;

    public bool HasActiveCalls => (callAccount?.GetCallCount() ?? 0) > 0;

    public ScreenSharingType ScreenSharingMode => UserSettings.UseZoom ? ScreenSharingType.Zoom : ScreenSharingType.Easternlink_none;

    /// <summary>
    /// Whether the meeting service is set up for this login.
    /// </summary>
    internal bool HasZoom => zoom != null;

    /// <summary>
    /// A colleague's ringing call is offered for takeover and the offer was not hidden.
    /// </summary>
    public bool CanTakeoverCall
    {
        get => canTakeoverCall;
        private set
        {
            if (canTakeoverCall != value)
            {
                canTakeoverCall = value;
                OnPropertyChanged(nameof(CanTakeoverCall));
            }
        }
    }

    #region start and stop

    partial void StartCallServices()
    {
        var sipAccount = SipAccount;
        if (sipAccount != null)
        {
            sipAccount.ConnectionStateChanged -= SipAccount_ConnectionStateChanged;
            sipAccount.ConnectionStateChanged += SipAccount_ConnectionStateChanged;
        }
        BindCallAccount();
        if (DndHandling != null)
        {
            DndHandling.PickupableCallsChanged += DndHandling_PickupableCallsChanged;
        }
        CommunicationControl.AddEnabledSearchEngines();
        FillChatDelegates();
        StartZoom();
        phoneStateSink?.Dispose();
        phoneStateSink = new PhoneStateSink();
        UpdatePhoneState();
    }

    partial void StopCallServices()
    {
        var sipAccount = SipAccount;
        if (sipAccount != null)
        {
            sipAccount.ConnectionStateChanged -= SipAccount_ConnectionStateChanged;
        }
        UnbindCallAccount();
        if (DndHandling != null)
        {
            DndHandling.PickupableCallsChanged -= DndHandling_PickupableCallsChanged;
        }
        StopRinging(ringingCall);
        lock (callsLock)
        {
            phoneCalls.Clear();
            pickupableCalls = [];
        }
        CanTakeoverCall = false;
        zoom?.Dispose();
        zoom = null;
        phoneStateSink?.Dispose();
        phoneStateSink = null;
        ctiManager?.Dispose();
        ctiManager = null;
    }

    /// <summary>
    /// A new login of the SIP account (a changed password) brings a new engine account.
    /// </summary>
    private void SipAccount_ConnectionStateChanged(IAccount sender, ConnectionStateEventArgs e) => BindCallAccount();

    /// <summary>
    /// Listens to the SIP account's engine account, and takes on the calls it already has (one
    /// that rang in during the login).
    /// </summary>
    private void BindCallAccount()
    {
        var account = SipAccount?.Sip;
        ISipAccount old;
        lock (callsLock)
        {
            if (account == callAccount)
            {
                return;
            }
            old = callAccount;
            callAccount = account;
        }
        if (old != null)
        {
            old.IncomingCall -= CallAccount_IncomingCall;
            old.OutgoingCall -= CallAccount_OutgoingCall;
        }
        if (account == null)
        {
            return;
        }
        account.IncomingCall += CallAccount_IncomingCall;
        account.OutgoingCall += CallAccount_OutgoingCall;
        foreach (var call in account.GetCalls())
        {
            var phoneCall = Track(call, call.DisplayNumber, call.CrownCallId, announce: call.IsIncoming);
            if (call.IsIncoming && call.IsRinging)
            {
                StartRinging(phoneCall);
            }
        }
    }

    private void UnbindCallAccount()
    {
        ISipAccount account;
        lock (callsLock)
        {
            account = callAccount;
            callAccount = null;
        }
        if (account != null)
        {
            account.IncomingCall -= CallAccount_IncomingCall;
            account.OutgoingCall -= CallAccount_OutgoingCall;
        }
    }

    /// <summary>
    /// In CTI mode the phone-system server carries the calls: the CTI engine gets a call manager
    /// over the server connection of this login.
    /// </summary>
    internal void AddCallManager(Dictionary<string, object> accountParams)
    {
        if (SIP.RuntimeMode != RuntimeMode.Cti)
        {
            return;
        }
        if (crownLists == null)
        {
            Log.Error("CTI mode without a phone-system server connection; no calls can be made.", tag: Tag.CTI);
            return;
        }
        ctiManager?.Dispose();
        ctiManager = new CtiCallManager(crownLists, Settings.Instance.GetLong(SettingNames.Cti.CTI_DEVICEID, 0));
        accountParams[AccountConfigParamName.CallManager] = ctiManager;
    }

    #endregion

    #region calls

    /// <summary>
    /// Dials the number (cleaned of what is not dialled) on the telephony account. Returns whether
    /// the call was started.
    /// </summary>
    public bool InitiateCall(string phoneNumber, bool isVideo = false)
    {
        var number = PhoneNumberConverter.FormatNumberForCalling(phoneNumber ?? "");
        var account = callAccount;
        if (account == null || !EnvironmentManager.CanMakeCall(number))
        {
            Log.Warn($"A call can not be made now: number=\"{number}\";", tag: Tag.Dialing);
            return false;
        }
        try
        {
            Log.Info($"Initiating call: number=\"{number}\"; video={isVideo};", tag: Tag.Dialing);
            var call = account.MakeCall(number, isVideo && EnvironmentManager.CanMakeVideoCall(number));
            Track(call, number, null);
            call.Dial();
            return true;
        }
        catch (Exception ex)
        {
            Log.Error($"Error initiating call: number=\"{number}\";", tag: Tag.Dialing, exception: ex);
            return false;
        }
    }

    /// <summary>
    /// Forwards the call with the phone-system server's call id: an own answered call through the
    /// engine, a ringing one (an operator's) through the server.
    /// </summary>
    public bool AutoCallForward(string callId, string phoneNumber)
    {
        var number = PhoneNumberConverter.FormatNumberForCalling(phoneNumber ?? "");
        try
        {
            var own = PhoneCalls.OfType<PhoneCall>().FirstOrDefault(c => c.CrownCallId == callId);
            if (own != null && (own.IsEstablished || ActiveCallManager == null))
            {
                own.Forward(number);
            }
            else if (ActiveCallManager != null)
            {
                ActiveCallManager.ForwardCall(callId, number);
            }
            else
            {
                return false;
            }
            Log.Info($"Call forwarded: callId=\"{callId}\"; number=\"{number}\";", tag: Tag.Dialing);
            return true;
        }
        catch (Exception ex)
        {
            Log.Error($"Error forwarding call: callId=\"{callId}\"; number=\"{number}\";", tag: Tag.Dialing, exception: ex);
            return false;
        }
    }

    /// <summary>
    /// Sends the tone on the active call; in CTI mode the desk phone sends its own tones.
    /// </summary>
    public void DialDtmf(string digit)
    {
        if (HasActiveCalls && SIP.RuntimeMode != RuntimeMode.Cti)
        {
            callAccount?.DialDtmf(digit);
        }
    }

    public void HangupAllCalls()
    {
        foreach (var call in callAccount?.GetCalls() ?? [])
        {
            try
            {
                call.Hangup();
            }
            catch (Exception ex)
            {
                Log.Error($"Error hanging up call: id={call.Id};", tag: Tag.Dialing, exception: ex);
            }
        }
    }

    /// <summary>
    /// Joins the established calls: a local conference, or the server's merge in CTI mode.
    /// </summary>
    public void MergeCalls()
    {
        var calls = callAccount?.GetCalls().Where(c => c.IsEstablished).ToList() ?? [];
        if (calls.Count < 2)
        {
            Log.Warn($"Merging needs two established calls: count={calls.Count};", tag: Tag.Dialing);
            return;
        }
        (calls.FirstOrDefault(c => !c.IsHold) ?? calls[0]).Merge();
    }

    public void StartConference()
    {
        if (callAccount == null)
        {
            return;
        }
        if (SIP.RuntimeMode == RuntimeMode.Cti)
        {
            MergeCalls();
            return;
        }
        SIP.StartConference(callAccount);
    }

    public void StopConference()
    {
        if (HasConference)
        {
            SIP.StopConference();
        }
    }

    /// <summary>
    /// Picks up the first offered colleague's call that was not hidden.
    /// </summary>
    public void TakeoverCall()
    {
        PickupableCall call;
        lock (callsLock)
        {
            call = pickupableCalls.FirstOrDefault(c => !hiddenTakeoverCalls.Contains(c.CallId));
        }
        if (call == null || ActiveCallManager == null)
        {
            return;
        }
        try
        {
            Log.Info($"Taking over call: callId=\"{call.CallId}\"; callee={call.CalleePersonId};", tag: Tag.UICall);
            ActiveCallManager.PickupCall(call.CallId);
        }
        catch (Exception ex)
        {
            Log.Error($"Error taking over call: callId=\"{call.CallId}\";", tag: Tag.UICall, exception: ex);
        }
        HideTakeoverCall();
    }

    /// <summary>
    /// Hides the calls offered now; a call offered later shows again.
    /// </summary>
    public void HideTakeoverCall()
    {
        lock (callsLock)
        {
            hiddenTakeoverCalls.UnionWith(pickupableCalls.Select(c => c.CallId));
        }
        CanTakeoverCall = false;
    }

    private void DndHandling_PickupableCallsChanged(object sender, PickupableCallEventArgs e)
    {
        bool offered;
        lock (callsLock)
        {
            pickupableCalls = e.PickupableCalls?.ToList() ?? [];
            hiddenTakeoverCalls.IntersectWith(pickupableCalls.Select(c => c.CallId));
            offered = pickupableCalls.Any(c => !hiddenTakeoverCalls.Contains(c.CallId));
        }
        CanTakeoverCall = offered;
    }

    private void CallAccount_IncomingCall(object sender, IncomingCallEventArgs e)
    {
        var call = callAccount?.GetCall(e.PjsipCallId);
        if (call == null)
        {
            return;
        }
        Log.Info($"Incoming call: id={e.PjsipCallId}; number=\"{e.DisplayNumber}\"; crownCallId=\"{e.CrownCallId}\";", tag: Tag.UICall);
        var phoneCall = Track(call, e.DisplayNumber, e.CrownCallId, announce: true);
        if (call.IsRinging)
        {
            StartRinging(phoneCall);
        }
    }

    private void CallAccount_OutgoingCall(object sender, OutgoingCallEventArgs e)
    {
        var call = callAccount?.GetCall(e.PjsipCallId);
        if (call != null)
        {
            Track(call, e.DisplayNumber, null);
        }
    }

    /// <summary>
    /// Wraps the engine's call once and resolves its number in the background; an incoming call
    /// is announced once resolved, unless it was answered or ended meanwhile.
    /// </summary>
    private PhoneCall Track(ISipCall call, string number, string crownCallId, bool announce = false)
    {
        PhoneCall phoneCall;
        lock (callsLock)
        {
            phoneCall = phoneCalls.FirstOrDefault(c => c.Sip == call);
            if (phoneCall != null)
            {
                return phoneCall;
            }
            phoneCall = new PhoneCall(this, call, number);
            phoneCall.Established += PhoneCall_Established;
            phoneCall.Terminated += PhoneCall_Terminated;
            phoneCalls.Add(phoneCall);
        }
        if (!call.IsIncoming)
        {
            OutgoingCall?.Invoke(this, new ItemEventArgs<IPhoneCall>(phoneCall));
        }
        UpdatePhoneState();
        Task.Run(() =>
        {
            phoneCall.RemotePerson = Resolve(number, crownCallId ?? call.CrownCallId);
            if (announce && phoneCall.EstablishedTime == null && phoneCall.EndTime == null)
            {
                IncomingCall?.Invoke(this, new ItemEventArgs<IPhoneCall>(phoneCall));
            }
        });
        return phoneCall;
    }

    /// <summary>
    /// The contact the search engines find for the number, or null.
    /// </summary>
    private static IPerson Resolve(string number, string callId)
    {
        try
        {
            return SearchManager.Instance.ResolveNumber(number, callId ?? "", new Contact()) as IPerson;
        }
        catch (Exception ex)
        {
            Log.Error($"Error resolving number: number=\"{number}\";", tag: Tag.SearchEngine, exception: ex);
            return null;
        }
    }

    private void PhoneCall_Established(object sender, EventArgs e)
    {
        StopRinging((PhoneCall)sender);
        UpdatePhoneState();
    }

    private void PhoneCall_Terminated(object sender, EventArgs e)
    {
        var call = (PhoneCall)sender;
        StopRinging(call);
        lock (callsLock)
        {
            phoneCalls.Remove(call);
        }
        Log.Info($"Call ended: id={call.Id}; number=\"{call.RemoteNumber}\"; incoming={call.IsIncoming}; missed={call.IsMissed};", tag: Tag.UICall);
        UpdatePhoneState();
        OnPhoneCallEnded(call);
    }

    /// <summary>
    /// Tells Skype and Teams, where enabled, whether a call rings or goes on.
    /// </summary>
    private void UpdatePhoneState()
    {
        var sink = phoneStateSink;
        if (sink == null || !sink.IsEnabled)
        {
            return;
        }
        var calls = PhoneCalls;
        var states = PresenceStates.Online;
        if (calls.Any(c => c.IsEstablished))
        {
            states |= PresenceStates.OnThePhone;
        }
        else if (calls.Count > 0)
        {
            states |= PresenceStates.Ringing;
        }
        sink.SetPresence(states);
    }

    /// <summary>
    /// Rings on the ring device with the chosen ring tone.
    /// </summary>
    private void StartRinging(PhoneCall call)
    {
        ringingCall = call;
        AudioDeviceManager.Instance.SelectRingDevice();
        Sounds.Instance.PlayRingTone(UserSettings.RingTone);
    }

    /// <summary>
    /// Stops the ring tone when the ringing call is answered or ends.
    /// </summary>
    private void StopRinging(PhoneCall call)
    {
        if (call != null && ringingCall == call)
        {
            ringingCall = null;
            Sounds.Instance.StopSound();
        }
    }

    /// <summary>
    /// An ended call goes to the call history (a call without the server's call id under an id of
    /// its own); the server's record of it takes its place once listed.
    /// </summary>
    private void OnPhoneCallEnded(PhoneCall call)
    {
        try
        {
            var callId = call.CrownCallId != "" ? call.CrownCallId : $"local-{Guid.NewGuid():N}";
            AddCallToHistory(callId, call.RemoteNumber, call.RemoteName, call.IsIncoming, call.EstablishedTime != null, call.StartTime, call.EndTime ?? DateTime.Now);
        }
        catch (Exception ex)
        {
            Log.Error($"Error storing the call in the call history: id={call.Id};", tag: Tag.UICallHistory, exception: ex);
        }
    }

    #endregion

    #region call reminders

    public bool HasCallReminder(long personId)
    {
        lock (callReminders)
        {
            return callReminders.Contains(personId);
        }
    }

    public void SetCallReminder(long personId)
    {
        lock (callReminders)
        {
            callReminders.Add(personId);
        }
    }

    public void RemoveCallReminder(long personId)
    {
        lock (callReminders)
        {
            callReminders.Remove(personId);
        }
    }

    #endregion

    #region chat and screen sharing

    /// <summary>
    /// Asks the chat windows to open the chat with the contact, creating that chat first when there
    /// is none.
    /// </summary>
    public void OpenChat(string jid)
    {
        var events = UserSettings.IsChatEnabled ? CoreBootstrapper.Container?.GetInstance<IEventAggregator>() : null;
        if (events == null || string.IsNullOrWhiteSpace(jid))
        {
            Log.Warn($"Chat can not be opened: jid=\"{jid}\";", tag: Tag.Chat);
            return;
        }
        events.GetEvent<InsertChatToRepo>().Publish(new InsertChatToRepoArgs(jid));
        events.GetEvent<OpenChatWindowRequested>().Publish(new OpenChatWindowRequestedArgs(jid, TriggerSource.SelfInvokedAction));
    }

    /// <summary>
    /// Starts (or joins) an instant meeting; its link goes to the contact over chat once the
    /// meeting service hands it out.
    /// </summary>
    public void InviteToScreenSharingSession(string jid)
    {
        var meetings = zoom;
        if (meetings == null || !EnvironmentManager.CanInviteScreenSharing(jid))
        {
            Log.Warn($"Screen sharing invitation not possible: jid=\"{jid}\"; mode={ScreenSharingMode};", tag: Tag.Chat);
            return;
        }
        lock (zoomInvitees)
        {
            zoomInvitees.Add(jid);
        }
        meetings.StartZoomCall();
    }

    private void StartZoom()
    {
        zoom?.Dispose();
        zoom = null;
        var clientId = Settings.Instance.GetString(SettingNames.Zoom.CLIENTID, "");
        if (!UserSettings.UseZoom || clientId == "")
        {
            return;
        }
        zoom = new ZoomConnector(new ZoomCredentials(clientId, Settings.Instance.GetString(SettingNames.Zoom.CLIENTSECRET, ""), Settings.Instance.GetString(SettingNames.Zoom.REFRESHTOKEN, "")));
        zoom.RefreshTokenChanged += (s, e) => Settings.Instance.SetValue(SettingNames.Zoom.REFRESHTOKEN, e.Item, false);
        zoom.LoginRequired += (s, e) => Log.Warn("The meeting service asks for a new login.", tag: Tag.OAuthClient);
        zoom.MeetingStarted += Zoom_MeetingStarted;
        zoom.StartCheckThread();
    }

    private void Zoom_MeetingStarted(object sender, ItemEventArgs<string> e)
    {
        List<string> invitees;
        lock (zoomInvitees)
        {
            invitees = zoomInvitees.ToList();
            zoomInvitees.Clear();
        }
        var calls = CoreBootstrapper.Container?.GetInstance<IProtocol>()?.ExternalAppCallManager;
        foreach (var jid in invitees)
        {
            Log.Info($"Inviting to the meeting: jid=\"{jid}\";", tag: Tag.Chat);
            calls?.InviteToZoomInstantMeeting(jid, e.Item);
        }
    }

    /// <summary>
    /// The chat core asks the business layer for its users (the team), their avatars and status
    /// messages, and dials numbers through it.
    /// </summary>
    private void FillChatDelegates()
    {
        var delegates = CoreBootstrapper.ExternalDelegates;
        delegates.DialNumber = number => InitiateCall(number);
        delegates.GetAvatarExternally = jid => TeamMemberByJid(jid)?.Avatar;
        delegates.GetChatUserExternally = jid => TeamMemberByJid(jid) is { } member ? ToChatUser(member) : new ChatUserInfo { Id = jid, DisplayName = jid };
        delegates.GetAllChatUserExternally = () => (TeamService?.GetCurrentTeam()?.TeamMembers ?? []).Where(m => m.Valid && m.Jid != "").Select(ToChatUser).ToList();
        delegates.GetStatusMessage = jid => TeamMemberByJid(jid)?.PersonId is long personId ? PresenceService?.GetStatusMessage(personId) ?? "" : "";
    }

    private TeamMember TeamMemberByJid(string jid)
    {
        return string.IsNullOrEmpty(jid) ? null : TeamService?.GetCurrentTeam()?.FindByJid(jid);
    }

    private static ChatUserInfo ToChatUser(TeamMember member) => new()
    {
        Id = member.Jid,
        DisplayName = $"{member.FirstName} {member.LastName}".Trim(),
        GroupName = member.GroupNames?.FirstOrDefault() ?? "",
        PhoneNumber = member.InternalNumber ?? "",
    };

    #endregion

    #region connectors

    /// <summary>
    /// Opens the record behind a contact source through the connector its tag names: CRM
    /// (&lt;crm&gt;), Cockpit (&lt;NV&gt;), Zoho and Mobimed.
    /// </summary>
    public void OpenCrm(string crmTag)
    {
        if (string.IsNullOrEmpty(crmTag))
        {
            return;
        }
        try
        {
            if (crmTag.StartsWith(Strings.Crm.CRM_TAG))
            {
                var crm = CommunicationControl.GetEngine<Velrovo.UniConnect.Crm.CrmConnector>();
                if (crm != null) crm.OpenRecord(crmTag); else OpenLink(crmTag, Strings.Crm.CRM_TAG);
            }
            else if (crmTag.StartsWith(Strings.NV.NV_TAG))
            {
                var cockpit = CommunicationControl.GetEngine<Velrovo.UniConnect.Cockpit.CockpitConnector>();
                if (cockpit != null) cockpit.OpenRecord(crmTag); else OpenLink(crmTag, Strings.NV.NV_TAG);
            }
            else if (crmTag.StartsWith(Strings.Zoho.ZOHO_TAG))
            {
                OpenZoho(crmTag);
            }
            else if (crmTag.StartsWith(Strings.Mobimed.MOBIMED_TAG))
            {
                OpenLink(crmTag, Strings.Mobimed.MOBIMED_TAG);
            }
            else
            {
                Log.Warn($"No connector for the record: tag=\"{crmTag}\";", tag: Tag.Crm);
            }
        }
        catch (Exception ex)
        {
            Log.Error($"Error opening the record: tag=\"{crmTag}\";", tag: Tag.Crm, exception: ex);
        }
    }

    /// <summary>
    /// Adds the contact to Outlook through the search's Outlook engine. Outlook shows the new
    /// contact until the user closes it, so this runs in the background.
    /// </summary>
    public void CreateOutlookContact(IPerson person)
    {
        var outlook = CommunicationControl.GetEngine<OutlookEngine>();
        if (outlook == null || person is not SearchResult contact)
        {
            Log.Warn("Outlook contact not created: the search does not use Outlook.", tag: Tag.SearchEngine);
            return;
        }
        Task.Run(() =>
        {
            try
            {
                outlook.CreateContact(contact);
            }
            catch (Exception ex)
            {
                Log.Error("Error creating the Outlook contact.", tag: Tag.SearchEngine, exception: ex);
            }
        });
    }

    /// <summary>
    /// Opens the Zoho record (or search, or new-contact page) the backend search named.
    /// </summary>
    public void OpenZoho(string zohoTag)
    {
        if (!string.IsNullOrEmpty(zohoTag))
        {
            OpenLink(zohoTag, Strings.Zoho.ZOHO_TAG);
        }
    }

    /// <summary>
    /// Hands the web address after the tag ("&lt;tag&gt;: address") to the browser; other
    /// addresses are not opened, as the shell would start any handler for them.
    /// </summary>
    private static void OpenLink(string taggedLink, string tag)
    {
        var link = taggedLink.Substring(tag.Length).TrimStart(':', ' ');
        if (!Uri.TryCreate(link, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
        {
            Log.Warn($"The record link is not a web address: link=\"{link}\";", tag: Tag.Crm);
            return;
        }
        Log.Info($"Opening record: link=\"{uri.AbsoluteUri}\";", tag: Tag.Crm);
        Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
    }

    #endregion
}
