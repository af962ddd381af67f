using pjsua2;
using System;
using System.Text;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Windows;

/// <summary>
/// One call of a PjsipAccount over the local stack; InternalSIPCall receives the stack's callbacks
/// and this class turns them into the ISipCall events.
/// </summary>
public class PjsipCall : ISipCall, IDisposable
{
    private readonly InternalSIPCall internalCall;
    private readonly string callUri;
    private readonly CallOpParam callParams;
    private bool isHold;
    private bool holdNotified;
    private bool cameraOn;
    private bool isVideoActive;
    private bool videoWindowOpened;
    private string displayName = "";
    private string displayNumber = "";

    /// <summary>
    /// Incoming call that the stack announced with the given call id.
    /// </summary>
    public PjsipCall(PjsipAccount account, int pjsipCallId, bool hasVideo, string communicationId)
    {
        Account = account;
        IsIncoming = true;
        cameraOn = hasVideo;
        internalCall = new InternalSIPCall(this, pjsipCallId, communicationId);

        // The caller as the stack reports it, e.g. "Bob" <sip:200@pbx>.
        var parser = new SipParser("From: " + internalCall.getInfo().remoteUri + "\n");
        displayName = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(parser.NameFrom));
        displayNumber = parser.NumberFrom;
        Subscribe();
    }

    /// <summary>
    /// Outgoing call to callUri; it is placed by Dial.
    /// </summary>
    public PjsipCall(PjsipAccount account, string callUri, CallOpParam callParams, bool hasVideo)
    {
        Account = account;
        this.callUri = callUri;
        this.callParams = callParams;
        cameraOn = hasVideo;
        callParams.opt.videoCount = hasVideo ? 1U : 0U;
        displayNumber = callUri.Substring(4, callUri.IndexOf('@') - 4);
        internalCall = new InternalSIPCall(this);
        Subscribe();
    }

    private void Subscribe()
    {
        internalCall.InternalEarly += (s, e) => Early?.Invoke(this, Args(CallState.Early));
        internalCall.InternalEstablished += (s, e) => Established?.Invoke(this, Args(CallState.Confirmed));
        internalCall.InternalTerminated += InternalCall_InternalTerminated;
        internalCall.InternalContactUpdated += (s, e) =>
        {
            displayName = e.DisplayName;
            displayNumber = e.DisplayNumber;
            ContactUpdated?.Invoke(this, e);
        };
        internalCall.InternalAudioStateChanged += (s, e) => AudioStateChanged?.Invoke(this, e.Item == pjsua_call_media_status.PJSUA_CALL_MEDIA_ACTIVE);
        internalCall.InternalHoldChanged += (s, e) =>
        {
            // Raised on every media update; only a change is passed on.
            if (holdNotified != e.Item)
            {
                holdNotified = e.Item;
                CallOnHoldChanged?.Invoke(this, e);
            }
        };
        internalCall.InternalCodecChanged += (s, e) => CodecChanged?.Invoke(this, e);
        internalCall.InternalSdpOfferStateChanged += (s, e) => SdpOfferStateChanged?.Invoke(this, e);
        internalCall.InternalSrtpStateChanged += (s, e) => SrtpStateChanged?.Invoke(this, e);
        internalCall.InternalRouteNameChanged += (s, e) => RouteNameChanged?.Invoke(this, e);
        internalCall.InternalVideoStateChanged += (s, e) =>
        {
            bool wasActive = isVideoActive;
            isVideoActive = e.Item == pjsua_call_media_status.PJSUA_CALL_MEDIA_ACTIVE;
            VideoStateChanged?.Invoke(this, isVideoActive);
            if (wasActive && !isVideoActive && videoWindowOpened)
            {
                videoWindowOpened = false;
                VideoWindowClosed?.Invoke(this, EventArgs.Empty);
            }
        };
        internalCall.InternalVideoInfoChanged += (s, e) =>
        {
            VideoInfoChanged?.Invoke(this, e);
            if (!videoWindowOpened && e.Item.Hwnd != IntPtr.Zero)
            {
                videoWindowOpened = true;
                VideoWindowOpened?.Invoke(this, e.Item.Hwnd);
            }
        };
        internalCall.MosCalculator.MosAlert += (s, e) => MosAlert?.Invoke(this, e);
        internalCall.MosCalculator.MosAlertCleared += (s, e) => MosAlertCleared?.Invoke(this, e);
    }

    private void InternalCall_InternalTerminated(object sender, ItemEventArgs<pjsip_status_code> e)
    {
        var state = e.Item switch
        {
            pjsip_status_code.PJSIP_SC_NOT_FOUND => CallState.NotFound,
            pjsip_status_code.PJSIP_SC_BUSY_HERE => CallState.BusyHere,
            _ => CallState.Disconnected
        };
        if (Sip.Instance.IsConferenceActive)
        {
            Sip.Instance.LeaveConference(this);
        }
        Terminated?.Invoke(this, Args(state));
    }

    private CallStateEventArgs Args(CallState state) => new(Account, Id, state, DisplayName, DisplayNumber);

    #region ISipCall properties

    public ISipAccount Account { get; }
    public CallState CallState => internalCall.CallState;
    public string CodecName => internalCall.CodecName;
    public string CrownCallId => internalCall.CrownCallId;
    public float CurrentMos => internalCall.MosCalculator.CurrentMos;
    public string DisplayName => displayName;
    public string DisplayNumber => displayNumber;
    public int DurationSeconds => (int)(internalCall.DurationMillis / 1000);
    public int Id => internalCall.PjsipCallId;
    public bool IsActive => internalCall.IsActive;
    public bool IsEstablished => internalCall.IsEstablished;
    public bool IsHold => isHold;
    public bool IsIncoming { get; }
    public bool IsOutgoing => !IsIncoming;
    public bool IsRinging => internalCall.IsRinging;
    public bool IsVideoActive => isVideoActive;
    public string RouteName => internalCall.RouteName;
    public bool ExtendedFunctionsEnabled => true;

    #endregion

    #region ISipCall events

    public event ItemEventHandler<bool> AudioStateChanged;
    public event ItemEventHandler<bool> CallOnHoldChanged;
    public event EventHandler CodecChanged;
    public event CallStateEventHandler ContactUpdated;
    public event CallStateEventHandler Early;
    public event CallStateEventHandler Established;
    public event EventHandler MosAlert;
    public event EventHandler MosAlertCleared;
    public event EventHandler RouteNameChanged;
    public event ItemEventHandler<bool> SdpOfferStateChanged;
    public event ItemEventHandler<bool> SrtpStateChanged;
    public event CallStateEventHandler Terminated;
    public event ItemEventHandler<VideoInfoEventArgs> VideoInfoChanged;
    public event ItemEventHandler<bool> VideoStateChanged;
    public event EventHandler VideoWindowClosed;
    public event ItemEventHandler<nint> VideoWindowOpened;

    #endregion

    #region Actions

    /// <summary>
    /// Sends a response to the incoming INVITE, e.g. 180 Ringing or 486 Busy Here.
    /// </summary>
    internal void Answer(CallOpParam prm)
    {
        Sip.Instance.CheckThread();
        internalCall.answer(prm);
    }

    public void AnswerAudio() => AnswerCall(false);

    public void AnswerVideo() => AnswerCall(true);

    /// <summary>
    /// Answering a call puts the account's other calls on hold.
    /// </summary>
    private void AnswerCall(bool video)
    {
        Log.Info($"Answering call: callId={Id}; video={video};", null, Tag.Pjsip);
        Sip.Instance.CheckThread();
        ((PjsipAccount)Account).HoldAllCalls(this);
        cameraOn = video;
        var prm = new CallOpParam(true) { statusCode = pjsip_status_code.PJSIP_SC_OK };
        prm.opt.videoCount = video ? 1U : 0U;
        prm.txOption.headers.Add(Sip.Instance.GetUserAgentHeader());
        internalCall.IsRinging = false;
        internalCall.answer(prm);
    }

    /// <summary>
    /// Places the outgoing call; the account's other calls go on hold.
    /// </summary>
    public void Dial()
    {
        Sip.Instance.CheckThread();
        var account = (PjsipAccount)Account;
        account.HoldAllCalls(this);
        internalCall.DialOut(callUri, callParams);
        account.AddCall(this);
    }

    public void DialDtmf(string digit) => internalCall.DialDtmf(digit);

    public void Hangup()
    {
        Log.Info($"Hanging up call: callId={Id};", null, Tag.Pjsip);
        Sip.Instance.CheckThread();
        var prm = new CallOpParam(true);
        prm.txOption.headers.Add(Sip.Instance.GetUserAgentHeader());
        internalCall.hangup(prm);
    }

    /// <summary>
    /// Starts the conference of this call's account, or joins a running one.
    /// </summary>
    public void Merge()
    {
        if (!Sip.Instance.StartConference(Account))
        {
            Sip.Instance.JoinConference(this);
        }
    }

    public void MuteCamera()
    {
        cameraOn = false;
        internalCall.SetHold(isHold, cameraOn);
    }

    public void UnMuteCamera()
    {
        cameraOn = true;
        internalCall.SetHold(isHold, cameraOn);
    }

    /// <summary>
    /// Taking a call off hold puts the account's other calls on hold, unless autoHoldOthers is false.
    /// </summary>
    public void SetHold(bool hold, bool autoHoldOthers = true)
    {
        Sip.Instance.CheckThread();
        if (!hold && autoHoldOthers)
        {
            ((PjsipAccount)Account).HoldAllCalls(this);
        }
        isHold = hold;
        internalCall.SetHold(hold, cameraOn);
    }

    public void SetSpeakerMuted(bool mute) => internalCall.SetSpeakerMuted(mute);

    public void UpdateMos() => internalCall.MosCalculator.UpdateMos();

    /// <summary>
    /// Transfers the call to the number in the account's realm (REFER).
    /// </summary>
    public void Forward(string targetNumber)
    {
        Sip.Instance.CheckThread();
        var account = (PjsipAccount)Account;
        var prm = new CallOpParam(true);
        prm.txOption.headers.Add(Sip.Instance.GetUserAgentHeader());
        internalCall.xfer($"sip:{targetNumber}@{account.Realm}{account.internalSipAccount.TransportSipString}", prm);
    }

    /// <summary>
    /// The call's audio port in the conference bridge; null while the call has no audio.
    /// </summary>
    internal AudioMedia FindAudioMedia()
    {
        Sip.Instance.CheckThread();
        var callInfo = internalCall.getInfo();
        for (uint i = 0; i < callInfo.media.Count; i++)
        {
            if (callInfo.media[(int)i].type == pjmedia_type.PJMEDIA_TYPE_AUDIO && internalCall.getMedia(i) is { } media)
            {
                return AudioMedia.typecastFromMedia(media);
            }
        }
        return null;
    }

    #endregion

    public void Dispose()
    {
        internalCall.Dispose();
    }
}
