/*
 * Wraps one pjsua2 call for a PjsipCall parent and turns pjsua2 callbacks into Internal* events
 * and cached properties such as RouteName, CodecName, CrownCallId and the audio, video, hold and
 * SRTP states. onCallState drives the lifecycle. On each change of invite state it timestamps the
 * first CONFIRMED state, captures start statistics and raises Early, Established or Terminated.
 * onCallMediaState connects active audio to the endpoint's playback and capture devices, applies
 * the hold mute, and tracks codec and video window changes; onCallMediaEvent stores the video size
 * and holds back the video-info event until a window handle exists. onCallTsxState reads INVITE
 * transactions for the SDP offer, the received address and a changed remote display name and
 * number. The callbacks and most operations share one locker, and all callbacks except the stream
 * ones return early once Dispose has set disposed.
 */
using System;
using System.Text;

namespace Velrovo.UniConnect.Pjsip.Windows
{
    /// <summary>
    /// Derives from pjsua2.Call so that pjsua2 invokes the overridden on* callbacks. The parent's
    /// Account is cast to PjsipAccount to get the pjsua2 account for the base constructor, so any
    /// other account type makes construction throw InvalidCastException.
    /// </summary>
    internal class InternalSIPCall : pjsua2.Call
    {
        /// <summary>
        /// Values of sdpOfferState. It starts at NONE, and onCallTsxState moves it to OK once a 180
        /// or 183 INVITE response carrying SDP arrives; nothing in this class sets it back.
        /// </summary>
        public const int SDP_OFFER_STATE_NONE = 0;
        public const int SDP_OFFER_STATE_OK = 1;

        /// <summary>
        /// Compared with the transaction method in onCallTsxState. Only INVITE transactions are
        /// examined for SDP, the received address and contact changes.
        /// </summary>
        private const string SIP_INVITE = "INVITE";

        /// <summary>
        /// Owner of this wrapper: its Account provides the pjsua2 account, log details and the
        /// account for contact-updated events, and it is what joins a running conference.
        /// </summary>
        private readonly PjsipCall parent;

        /// <summary>
        /// Audio media index used by GetAudioStreamStat. getMediaStreamIndex stores info.index
        /// here, while onCallMediaState stores the position in callInfo.media.
        /// </summary>
        private uint mediaIndex;
        /// <summary>
        /// DateTime ticks of the first CONFIRMED state. Zero means never connected, which
        /// DurationMillis reports as 0 ms, and later CONFIRMED states keep the first value.
        /// </summary>
        private long connectTimeStamp;
        private int sdpOfferState;
        /// <summary>
        /// Set by onStreamCreated and cleared by onStreamDestroyed and Dispose; GetAudioStreamStat
        /// returns null while it is false.
        /// </summary>
        private bool streamCreated;
        /// <summary>
        /// Last value passed on by OnInternalSdpOfferStateChanged, null until the first raise. Once
        /// it is true, no further SDP offer event is raised.
        /// </summary>
        private bool? lastsdpOffer;
        /// <summary>
        /// Last invite state handled by onCallState. State-specific handling runs only when the
        /// reported state differs from it; it starts at the enum's default value.
        /// </summary>
        private pjsua2.pjsip_inv_state lastState;
        /// <summary>
        /// Video size from the latest FMT_CHANGED media event, sent with every video-info event,
        /// including a deferred one.
        /// </summary>
        private uint width;
        private uint height;
        /// <summary>
        /// Set when a format change arrives while videoPointer is still IntPtr.Zero.
        /// RaiseVideoStateEvents then raises the deferred video-info event once and clears the
        /// flag.
        /// </summary>
        private bool raiseMediaEventPending;
        /// <summary>
        /// Last value given to SetHold. onCallMediaState passes it to MuteRxTx on every media state
        /// callback, so held calls get audio levels of 0.
        /// </summary>
        private bool isHold;
        /// <summary>
        /// Set once under locker by Dispose. Callbacks and operations that check it do nothing
        /// afterwards, and RunningCallStatistics returns null.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Serialises pjsua2 callbacks, statistics reads and user operations on this call; events
        /// raised from callbacks run while it is held.
        /// </summary>
        private readonly object locker = new();

        /// <summary>
        /// Native handle of the incoming video window, taken in onCallMediaState. While it is
        /// IntPtr.Zero, format changes are only marked as pending.
        /// </summary>
        private nint videoPointer = IntPtr.Zero;
        /// <summary>
        /// Own identity, compared with the From and To numbers of INVITE messages to tell the own
        /// side from the remote one. The outgoing constructor leaves it empty, and onCallTsxState
        /// then fills it from the From header.
        /// </summary>
        private string communicationId = "";

        /// <summary>
        /// Address from the received= parameter of the last matching 200 INVITE response. While it
        /// is empty, the first address is stored without a change warning.
        /// </summary>
        private string oldIp = "";

        private bool isRinging = true;
        /// <summary>
        /// When true, onCallTsxState looks at INVITE responses for a 180 or 183 SDP offer and for
        /// the received address. Setting IsRinging to false clears it, and DialOut sets it again.
        /// </summary>
        public bool WaitForSdpOffer { get; set; } = true;
        /// <summary>
        /// -1 until known. The incoming constructor sets it; otherwise DialOut or the first
        /// onCallState fills it from getId.
        /// </summary>
        public int PjsipCallId { get; private set; } = -1;
        /// <summary>
        /// Overwritten by onCallTsxState from any transaction message in which SipParser reports a
        /// valid value; empty until then.
        /// </summary>
        public string CrownCallId { get; private set; } = "";
        /// <summary>
        /// Updated from the active audio stream info in onCallMediaState. A new name also updates
        /// CodecClockRate and raises InternalCodecChanged.
        /// </summary>
        public string CodecName { get; private set; } = "";
        /// <summary>
        /// Text between the first pair of double quotes in the local URI, refreshed on every
        /// onCallState; empty when the URI contains no quote.
        /// </summary>
        public string RouteName { get; private set; } = "";

        /// <summary>
        /// Binds the wrapper to an existing pjsua call id and stores the communication id used to
        /// recognise the own side in INVITE headers.
        /// </summary>
        public InternalSIPCall(PjsipCall parent, int callId, string communicationId)
            : base(((PjsipAccount)parent.Account!).internalSipAccount!, callId)
        {
            PjsipCallId = callId; // not used in pjsua2: so in parameter is set manually
            this.parent = parent;
            this.communicationId = communicationId;
            // Each wrapper gets its own MosCalculator; SetHold calls its ResetAfterHold when the
            // call is taken off hold.
            this.MosCalculator = new MosCalculator(this, 1000);
        }

        /// <summary>
        /// Erstellt den Call für den Outgoing-Fall
        /// </summary>
        /// <param name="parent"></param>
        public InternalSIPCall(PjsipCall parent)
            : base(((PjsipAccount)parent.Account!).internalSipAccount!)
        {
            PjsipCallId = -1; // not used in pjsua2; so in parameter is set manually
            // No pjsua call exists yet: DialOut starts it and fills PjsipCallId, and
            // communicationId stays empty until onCallTsxState reads it from the From header.
            this.parent = parent;
            this.MosCalculator = new MosCalculator(this, 1000);
        }

        #region Properties

        /// <summary>
        /// Lokaler Stand
        /// </summary>
        public bool IsRinging
        {
            get => isRinging;
            set
            {
                // Setting true leaves WaitForSdpOffer unchanged; only false clears it, which
                // onCallState does on both CONFIRMED and DISCONNECTED.
                isRinging = value;

                // Falls wir von selber langsam anfangen, wollen wir nicht auf ein SDP Angebot warten
                if (!isRinging)
                {
                    WaitForSdpOffer = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is connect.
        /// </summary>
        public bool IsEstablished { get; private set; }

        /// <summary>
        /// Set from the status of each audio entry in onCallMediaState, so with several audio
        /// entries the last one decides; any hold status makes it false.
        /// </summary>
        public bool HasActiveAudio { get; private set; }

        /// <summary>
        /// Set only when a media state contains a video entry, so it keeps its last value when
        /// later callbacks report no video.
        /// </summary>
        public bool HasActiveVideo { get; private set; }

        /// <summary>
        /// Set true by the Established and contact-updated raisers and false by the Terminated
        /// raiser. onCallState also sets it on each state change from whether the invite state is
        /// other than NULL.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// Cast of the pjsip invite state onto Common.CallState, mapped by numeric value.
        /// </summary>
        public Common.CallState CallState { get; private set; }

        public string CodecNameFull
        {
            get
            {
                // Opus is always shown as opus/48000/2; any other codec gets its clock rate and
                // one channel, e.g. PCMA with rate 0 gives PCMA/8000/1.
                return CodecName == "opus" ? $"opus/{48000}/{2}" : $"{CodecName}/{CodecClockRateOrDefault}/{1}";
            }
        }

        private uint CodecClockRateOrDefault
        {
            get
            {
                // A rate of 0, which holds before any codec is seen, falls back to 8000.
                return CodecClockRate <= 0 ? 8000 : CodecClockRate;
            }
        }

        public uint CodecClockRate { get; private set; }

        public bool IsSrtpActive { get; private set; }

        /// <summary>
        /// Read-only view for the assembly; compare it with SDP_OFFER_STATE_NONE and
        /// SDP_OFFER_STATE_OK.
        /// </summary>
        internal int SdpOfferState
        {
            get
            {
                return sdpOfferState;
            }
        }

        public long DurationMillis
        {
            get
            {
                if (connectTimeStamp > 0)
                {
                    // Elapsed local clock time since the first CONFIRMED state, e.g. a tick
                    // difference of 25,000,000 divided by 10,000 ticks per ms gives 2500 ms.
                    return (DateTime.Now.Ticks - connectTimeStamp) / TimeSpan.TicksPerMillisecond;
                }

                return 0;
            }
        }

        public MosCalculator MosCalculator { get; private set; }

        /// <summary>
        /// Last audio status raised through InternalAudioStateChanged. An ACTIVE value makes
        /// onCallMediaState join a running conference.
        /// </summary>
        internal pjsua2.pjsua_call_media_status audioState { get; private set; }

        /// <summary>
        /// Last video status recorded by RaiseVideoStateEvents; onCallMediaState raises video
        /// entries only when their status differs from it.
        /// </summary>
        internal pjsua2.pjsua_call_media_status videoState { get; private set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised from onCallState with pjsip's last status code when the invite state changes to
        /// DISCONNECTED.
        /// </summary>
        public event Platform.Toolbox.ItemEventHandler<pjsua2.pjsip_status_code>? InternalTerminated;

        /// <summary>
        /// IsActive is cleared before handlers run, so they already see the call as inactive.
        /// </summary>
        protected virtual void OnInternalTerminated(Platform.Toolbox.ItemEventArgs<pjsua2.pjsip_status_code> e)
        {
            IsActive = false;
            Platform.Logging.Log.Debug("Raising event \"InternalTerminated\".");
            InternalTerminated?.Invoke(this, e);
        }

        /// <summary>
        /// Raised once per change into CONFIRMED, after the connect time stamp and start statistics
        /// are taken.
        /// </summary>
        public event EventHandler? InternalEstablished;

        /// <summary>
        /// IsActive is set before handlers run.
        /// </summary>
        protected virtual void OnInternalEstablished(EventArgs e)
        {
            IsActive = true;
            Platform.Logging.Log.Debug("Raising event \"InternalEstablished\".");
            InternalEstablished?.Invoke(this, e);
        }

        /// <summary>
        /// Raised when the invite state changes to EARLY.
        /// </summary>
        public event EventHandler? InternalEarly;

        protected virtual void OnInternalEarly(EventArgs e)
        {
            Platform.Logging.Log.Debug("Raising event \"InternalEarly\".");
            InternalEarly?.Invoke(this, e);
        }

        /// <summary>
        /// Raised from onCallTsxState when an INVITE shows the other side under a display name and
        /// number.
        /// </summary>
        public event Common.CallStateEventHandler? InternalContactUpdated;

        protected virtual void OnInternalContactUpdated(Common.CallStateEventArgs e)
        {
            IsActive = true;
            Velrovo.Platform.Logging.Log.Debug("Raising event \"OnInternalContactUpdated\".");
            InternalContactUpdated?.Invoke(this, e);
        }

        /// <summary>
        /// Carries window handle and size. It is raised at once on a format change when a handle
        /// exists, or later from RaiseVideoStateEvents for a deferred change.
        /// </summary>
        public event Platform.Toolbox.ItemEventHandler<Common.VideoInfoEventArgs>? InternalVideoInfoChanged;

        protected virtual void OnInternalVideoInfoChanged(Platform.Toolbox.ItemEventArgs<Common.VideoInfoEventArgs> e)
        {
            Velrovo.Platform.Logging.Log.Debug($"Raising event \"InternalVideoInfoChanged\": videoInfo=\"{e.Item}\";");
            InternalVideoInfoChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised from onCallMediaState with the new status whenever an audio entry's status
        /// differs from audioState.
        /// </summary>
        public event Platform.Toolbox.ItemEventHandler<pjsua2.pjsua_call_media_status>? InternalAudioStateChanged;

        protected virtual void OnInternalAudioStateChanged(Platform.Toolbox.ItemEventArgs<pjsua2.pjsua_call_media_status> e)
        {
            Velrovo.Platform.Logging.Log.Debug($"Raising event \"InternalAudioStateChanged\": mediaState=\"{e.Item}\";");
            InternalAudioStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised by RaiseVideoStateEvents each time it records a video status, including repeated
        /// NONE reports.
        /// </summary>
        public event Platform.Toolbox.ItemEventHandler<pjsua2.pjsua_call_media_status>? InternalVideoStateChanged;

        protected virtual void OnInternalVideoStateChanged(Platform.Toolbox.ItemEventArgs<pjsua2.pjsua_call_media_status> e)
        {
            Velrovo.Platform.Logging.Log.Debug($"Raising event \"InternalVideoStateChanged\": videoStatus=\"{e.Item}\";");
            InternalVideoStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised by ParseForSrtp only when IsSrtpActive differs from its value before the parse.
        /// </summary>
        public event Platform.Toolbox.ItemEventHandler<bool>? InternalSrtpStateChanged;

        protected virtual void OnInternalSrtpStateChanged(Platform.Toolbox.ItemEventArgs<bool> e)
        {
            Velrovo.Platform.Logging.Log.Debug($"Raising event \"InternalSrtpStateChanged\": isSrtp={e.Item};");
            InternalSrtpStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised when the active audio stream reports a codec name different from CodecName.
        /// </summary>
        public event EventHandler? InternalCodecChanged;

        protected virtual void OnInternalCodecChanged(EventArgs e)
        {
            Platform.Logging.Log.Debug("Raising event \"InternalCodecChanged\".");
            InternalCodecChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised with true when an SDP offer is seen in a 180 or 183 INVITE response, and with
        /// false on a 180.
        /// </summary>
        public event Platform.Toolbox.ItemEventHandler<bool>? InternalSdpOfferStateChanged;

        protected virtual void OnInternalSdpOfferStateChanged(Platform.Toolbox.ItemEventArgs<bool> e)
        {
            // Passes only when the value differs from the last raised one and that one was not
            // true: null to false, null to true and false to true pass, a repeated false is
            // dropped, and after true every call is dropped.
            if (this.lastsdpOffer != e.Item && !this.lastsdpOffer.GetValueOrDefault())
            {
                this.lastsdpOffer = e.Item;
                Velrovo.Platform.Logging.Log.Debug($"Raising event \"InternalSdpOfferStateChanged\": hasSdpOffer={e.Item};");
                InternalSdpOfferStateChanged?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Raised on every onCallState callback, whether or not RouteName changed.
        /// </summary>
        public event EventHandler? InternalRouteNameChanged;

        protected virtual void OnInternalRouteNameChanged(EventArgs e)
        {
            Platform.Logging.Log.Debug("Raising event \"InternalRouteNameChanged\".");
            InternalRouteNameChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised on every onCallMediaState callback with whether any entry reported LOCAL_HOLD,
        /// even when the value is unchanged.
        /// </summary>
        public event Platform.Toolbox.ItemEventHandler<bool>? InternalHoldChanged;

        protected virtual void OnInternalHoldNotification(Platform.Toolbox.ItemEventArgs<bool> e)
        {
            Platform.Logging.Log.Debug("Raising event \"InternalHoldChanged\".");
            InternalHoldChanged?.Invoke(this, e);
        }

        #endregion

        #region Statistics

        /// <summary>
        /// SRTP counts as active only if the dump text contains the phrase SRTP status: Active; any
        /// other text counts as off.
        /// </summary>
        private void ParseForSrtp(string dump)
        {
            var prevIsSrtpActive = IsSrtpActive;

            try
            {
                // A null dump throws here, and the catch treats it as SRTP off.
                IsSrtpActive = dump.Contains("SRTP status: Active");
            }
            catch (Exception ex)
            {
                IsSrtpActive = false;
                Platform.Logging.Log.Error("Unable to parse call statistics. Assuming SRTP=Off.", ex);
            }

            Platform.Logging.Log.Debug("Setting SRTP to [\"" + IsSrtpActive + "\"].");

            if (IsSrtpActive != prevIsSrtpActive)
            {
                OnInternalSrtpStateChanged(IsSrtpActive);
            }
        }

        public Common.DumpParser? EndCallStatistics { get; private set; }

        /// <summary>
        /// Filled by the first DumpCallMediaState call and not replaced afterwards.
        /// </summary>
        public Common.DumpParser? StartCallStatistics { get; private set; }

        /// <summary>
        /// Builds a new DumpParser from a fresh media dump on each read. It returns null after
        /// dispose or if dumping or parsing throws.
        /// </summary>
        public Common.DumpParser? RunningCallStatistics
        {
            get
            {
                try
                {
                    lock (locker)
                    {
                        if (disposed) return null;

                        return new Common.DumpParser(dump(withMedia: true, indent: "  "));
                    }
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Dumps only when start statistics are still missing or logging is requested, so later
        /// calls with false do nothing. onCallState passes false on CONFIRMED and onCallMediaState
        /// passes true for active audio. It runs inside those locked callbacks, and a C# lock is
        /// re-entrant on the same thread, so the nested lock does not block.
        /// </summary>
        public void DumpCallMediaState(bool dumpToLog)
        {
            try
            {
                lock (locker)
                {
                    if (disposed) return;

                    if (StartCallStatistics == null || dumpToLog)
                    {
                        var dumpString = dump(withMedia: true, indent: "  ");

                        if (StartCallStatistics == null)
                        {
                            StartCallStatistics = new Common.DumpParser(dumpString);
                        }

                        if (dumpToLog)
                        {
                            Platform.Logging.Log.Info("Start-of-Call. Call statistics dump follows:\n" + dumpString);
                        }

                        // SRTP is re-checked on every dump taken, so later logged dumps can raise
                        // the SRTP change event.
                        ParseForSrtp(dumpString);
                    }
                }
            }
            catch (Exception exc)
            {
                Platform.Logging.Log.Error($"Failed to log start call statistics: callId={PjsipCallId};", exc);
            }
        }

        public void DumpEndCall()
        {
        }

        /// <summary>
        /// Returns null unless a stream exists and getMediaStreamIndex finds an audio entry. That
        /// method throws on a call that is not established; the throw is caught and logged here, so
        /// such calls also yield null.
        /// </summary>
        public pjsua2.StreamStat? GetAudioStreamStat()
        {
            lock (locker)
            {
                if (streamCreated)
                {
                    try
                    {
                        if (getMediaStreamIndex() != -1)
                        {
                            return getStreamStat(mediaIndex);
                        }
                    }
                    catch (Exception ex)
                    {
                        Platform.Logging.Log.Debug("Exception caught in getAudioStreamStat.", ex);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the index of the first audio entry with a media object whose status is active or
        /// held and for which hasMedia is true, otherwise -1. It throws InvalidOperationException
        /// when the call is not established or getInfo fails, and calls Sip.Instance.CheckThread
        /// before touching pjsua2.
        /// </summary>
        private long getMediaStreamIndex()
        {
            if (!IsEstablished)
            {
                throw new InvalidOperationException("getMediaStreamIndex called on a not-connected call.");
            }

            Sip.Instance.CheckThread();

            pjsua2.CallInfo callInfo;

            try
            {
                callInfo = getInfo();
            }
            catch (Exception exc)
            {
                throw new InvalidOperationException("Exception caught while getting call info [streamIndex].", exc);
            }

            try
            {
                for (int i = 0; i < callInfo.media.Count; i++)
                {
                    var media = getMedia((uint)i);
                    var info = callInfo.media[i];

                    if (
                        info!=null
                        && info.type == pjsua2.pjmedia_type.PJMEDIA_TYPE_AUDIO
                        && media != null
                        )
                    {
                        if (info.status == pjsua2.pjsua_call_media_status.PJSUA_CALL_MEDIA_ACTIVE || info.status == pjsua2.pjsua_call_media_status.PJSUA_CALL_MEDIA_LOCAL_HOLD || info.status == pjsua2.pjsua_call_media_status.PJSUA_CALL_MEDIA_REMOTE_HOLD)
                        {
                            try
                            {
                                // mediaIndex keeps this entry's index even when hasMedia is false
                                // and the scan goes on.
                                mediaIndex = info.index;

                                if (hasMedia())
                                {
                                    return mediaIndex;
                                }
                            }
                            catch (Exception ex2)
                            {
                                Platform.Logging.Log.Error("Exception caught finding media stream index.", ex2);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Platform.Logging.Log.Error("Exception caught evaluating media stream index.", ex);
            }

            return -1;
        }
        #endregion

        #region Handle events

        public override void onCallState(pjsua2.OnCallStateParam prm)
        {
            lock (locker)
            {
                if (disposed)
                {
                    return;
                }

                try
                {
                    Platform.Logging.Log.Debug("onCallState occurred - calling base method.");
                    // The base handler runs first; getInfo then supplies the state used below.
                    base.onCallState(prm);

                    Platform.Logging.Log.Debug("onCallState: getting call-info.");
                    var callInfo = getInfo();

                    Platform.Logging.Log.Debug("onCallState: getting route-info.");
                    // On .NET Core and later, code page 1252 is only available after registering
                    // this provider.
                    Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                    var encoderCp1252 = Encoding.GetEncoding(1252);

                    var encoderUTF8 = Encoding.UTF8;
                    // Reverses UTF-8 bytes that were read as single-byte characters: the bytes C3
                    // BC of ü, shown as Ã¼, encode back to C3 BC in Windows-1252 and decode as
                    // UTF-8 to ü.
                    var localUriBytes = encoderCp1252.GetBytes(callInfo.localUri);
                    var outputStr = encoderUTF8.GetString(localUriBytes);

                    if (outputStr.Contains("\""))
                    {
                        // Takes the text between the first two quotes, e.g. "Sales" <sip:200@host>
                        // gives Sales.
                        RouteName = outputStr.Split('"')[1];
                    }
                    else
                    {
                        RouteName = "";
                    }

                    OnInternalRouteNameChanged(EventArgs.Empty);

                    //Extract CrownCallId
                    CallState = (Common.CallState)callInfo.state;
                    // The parser result is used only in the debug log below; CrownCallId itself is
                    // stored in onCallTsxState.
                    var sipParser = new Common.SipParser(prm.e.body.txMsg.tdata.wholeMsg);

                    // Still -1 when neither the incoming constructor nor DialOut has set the id.
                    if (PjsipCallId == -1)
                    {
                        PjsipCallId = this.getId(); // not used in pjsua2; so this is the way to remind call-ids
                    }

                    Platform.Logging.Log.Debug($"Sip event \"CallState\" received: pjsipCallid={PjsipCallId}; crownCallId=\"{sipParser.CrownCallId}\"; sipCallState={callInfo.state.ToString()}; internalState=\"{CallState.ToString()}\";");

                    // Only a change of invite state reaches the handling below, so a repeated
                    // state raises nothing twice; the route name event above is raised regardless.
                    if (lastState != callInfo.state)
                    {
                        lastState = callInfo.state;

                        // A non-zero value is any state other than pjsip's NULL state; the
                        // DISCONNECTED branch sets it back to false.
                        this.IsActive = (uint)callInfo.state != 0;

                        //Abfangen falls der Call auf einmal von alleine endet
                        if (callInfo.state == pjsua2.pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED)
                        {
                            this.IsActive = false;
                            // Through the IsRinging setter this also clears WaitForSdpOffer.
                            IsRinging = false;
                            IsEstablished = false;

                            DumpEndCall();

                            OnInternalTerminated(callInfo.lastStatusCode);
                        }
                        if (callInfo.state == pjsua2.pjsip_inv_state.PJSIP_INV_STATE_CONFIRMED)
                        {
                            // Only the first CONFIRMED stores the time, so re-entering CONFIRMED
                            // does not restart DurationMillis.
                            if (connectTimeStamp == 0)
                            {
                                connectTimeStamp = System.DateTime.Now.Ticks;
                            }

                            IsRinging = false;
                            IsEstablished = true;

                            // Takes start statistics without logging, unless onCallMediaState
                            // already took them.
                            DumpCallMediaState(false);

                            OnInternalEstablished(EventArgs.Empty);

                            // A call that becomes established while a conference is running is
                            // joined to it through the parent.
                            if (Sip.Instance.IsConferenceActive)
                            {
                                Sip.Instance.JoinConference(this.parent);
                            }
                        }

                        if (callInfo.state == pjsua2.pjsip_inv_state.PJSIP_INV_STATE_EARLY)
                        {
                            OnInternalEarly(EventArgs.Empty);
                        }
                    }
                }
                catch (Exception exc)
                {
                    Platform.Logging.Log.Error($"Exception in onCallState pjsip callback: accountId={this.parent.Account!.IdUri}; callId={this.PjsipCallId};", exc);
                }
            }
        }

        public override void onCallMediaState(pjsua2.OnCallMediaStateParam prm)
        {
            lock (locker)
            {
                if (disposed)
                {
                    return;
                }

                // The TimeTrack checkpoints measure answering delay in the ~CALL_ANSWER~ session,
                // which the finally block closes even when an exception is caught.
                Platform.Logging.Log.Debug($"Answering duration: Time from button click to pjsip_media_state: time={Platform.Toolbox.TimeTrack.SetCheckpoint("~CALL_ANSWER~", "1")}");
                try
                {
                    base.onCallMediaState(prm);
                    var callInfo = getInfo();

                    bool hasVideo = false;

                    Platform.Logging.Log.Debug($"Sip event \"CallMediaState\" received: sipCallState={callInfo.state.ToString()}; internalState=\"{CallState.ToString()}\";");

                    // Becomes true when any entry, audio or video, reports LOCAL_HOLD.
                    bool holdActive = false;
                    for (int medIdx = 0; medIdx < callInfo.media.Count; medIdx++)
                    {
                        var media = getMedia((uint)medIdx);
                        Platform.Logging.Log.Debug($"Media {medIdx}: type=\"{callInfo.media[medIdx]?.type.ToString()}\"; status=\"{callInfo.media[medIdx]?.status.ToString()}\";");

                        if (callInfo.media[medIdx].type == pjsua2.pjmedia_type.PJMEDIA_TYPE_AUDIO)
                        {
                            HasActiveAudio = callInfo.media[medIdx].status == pjsua2.pjsua_call_media_status.PJSUA_CALL_MEDIA_ACTIVE;
                        }

                        if (callInfo.media[medIdx].status == pjsua2.pjsua_call_media_status.PJSUA_CALL_MEDIA_LOCAL_HOLD)
                        {
                            holdActive = true;
                        }

                        // Only an active audio entry with a media object is wired to the sound
                        // devices, in both directions: call to playback and capture to call.
                        if (callInfo.media[medIdx].type == pjsua2.pjmedia_type.PJMEDIA_TYPE_AUDIO && media != null && callInfo.media[medIdx].status == pjsua2.pjsua_call_media_status.PJSUA_CALL_MEDIA_ACTIVE)
                        {
                            Platform.Logging.Log.Debug("Got active media stream.");

                            // Logs a full dump on every active-audio pass and fills start
                            // statistics if they are still missing.
                            DumpCallMediaState(true);

                            //Connect port from active call to sound device
                            var call_med = pjsua2.AudioMedia.typecastFromMedia(media);

                            if (hasMedia())
                            {
                                var info = callInfo.media[medIdx];
                                var streamInfo = getStreamInfo(info.index);
                                // Events fire only when the codec name changes; a new clock rate
                                // under the same name is not stored.
                                if (this.CodecName != streamInfo.codecName)
                                {
                                    this.CodecName = streamInfo.codecName;
                                    this.CodecClockRate = streamInfo.codecClockRate;

                                    this.OnInternalCodecChanged(EventArgs.Empty);
                                }
                                Platform.Logging.Log.Info($"Call media stream information: Codec=\"{this.CodecName}\"; rate={this.CodecClockRate};");
                            }

                            var audDevManager = Sip.Instance.Endpoint.audDevManager();

                            call_med.startTransmit(audDevManager.getPlaybackDevMedia());
                            Platform.Logging.Log.Debug($"Answering duration: Time from button click to pjsip_playback_active: time={Platform.Toolbox.TimeTrack.SetCheckpoint("~CALL_ANSWER~", "2")}");
                            // Connect the call audio media to sound device

                            // Connect port from sound device to active call
                            audDevManager.getCaptureDevMedia().startTransmit(call_med);
                            Platform.Logging.Log.Debug($"Answering duration: Time from button click to pjsip_record_active: time={Platform.Toolbox.TimeTrack.SetCheckpoint("~CALL_ANSWER~", "3")}");
                            mediaIndex = (uint)medIdx;
                        }

                        // Hold music not transmitted via sip) might be audible or not - depending on settings
                        this.MuteRxTx(isHold);

                        // Each audio entry is compared with audioState in turn, so two audio
                        // entries with different statuses both raise, in entry order.
                        if (callInfo.media[medIdx].type == pjsua2.pjmedia_type.PJMEDIA_TYPE_AUDIO && callInfo.media[medIdx].status != audioState)
                        {
                            audioState = callInfo.media[medIdx].status;
                            OnInternalAudioStateChanged(audioState);
                        }

                        // Checked for every entry once audioState is ACTIVE, so a running
                        // conference is joined through the parent on each such entry.
                        if (Sip.Instance.IsConferenceActive && audioState == pjsua2.pjsua_call_media_status.PJSUA_CALL_MEDIA_ACTIVE)
                        {
                            Sip.Instance.JoinConference(this.parent);
                        }

                        if (callInfo.media[medIdx].type == pjsua2.pjmedia_type.PJMEDIA_TYPE_VIDEO)
                        {
                            hasVideo = true;

                            HasActiveVideo = callInfo.media[medIdx].status == pjsua2.pjsua_call_media_status.PJSUA_CALL_MEDIA_ACTIVE;

                            // Get the video window
                            var videoWindowId = callInfo.media[medIdx].videoIncomingWindowId;
                            // A negative window id means no incoming video window, and
                            // videoPointer keeps its last value.
                            if (videoWindowId > -1)
                            {
                                var windowInfo = callInfo.media[medIdx].videoWindow.getInfo();
                                Platform.Logging.Log.Debug($"Found Video Window: mediaIndex={medIdx}; windowHandle={windowInfo.winHandle.handle.window};");

                                videoPointer = windowInfo.winHandle.handle.window;
                            }

                            // Raised only on a status change; a pending video-info event is
                            // flushed only when this raise happens.
                            if (callInfo.media[medIdx].status != videoState)
                            {
                                RaiseVideoStateEvents(callInfo.media[medIdx].status);
                            }
                        }
                    }

                    // Reported after the loop on every callback, not only when the hold state
                    // changes.
                    OnInternalHoldNotification(holdActive);

                    // Calls without any video entry report NONE on every callback, which also
                    // flushes a pending video-info event.
                    if (!hasVideo) RaiseVideoStateEvents(pjsua2.pjsua_call_media_status.PJSUA_CALL_MEDIA_NONE);
                }
                catch (Exception exc)
                {
                    Platform.Logging.Log.Error($"Exception in onCallMediaState pjsip callback: accountId={this.parent.Account!.IdUri}; callId={this.getId()};", exc);
                }
                finally
                {
                    Platform.Toolbox.TimeTrack.CloseSession("~CALL_ANSWER~");
                }
            }
        }

        /// <summary>
        /// Records and raises the video state, then raises any deferred format change with the
        /// current handle and size. When reached through the NONE report, that deferred event can
        /// still carry IntPtr.Zero.
        /// </summary>
        private void RaiseVideoStateEvents(pjsua2.pjsua_call_media_status state)
        {
            videoState = state;
            OnInternalVideoStateChanged(videoState);

            if (raiseMediaEventPending)
            {
                raiseMediaEventPending = false;

                OnInternalVideoInfoChanged(new Common.VideoInfoEventArgs(videoPointer, width, height));
            }
        }

        /// <summary>
        /// The format fields are read only for FMT_CHANGED events, so width and height keep the
        /// last reported video size.
        /// </summary>
        public override void onCallMediaEvent(pjsua2.OnCallMediaEventParam prm)
        {
            lock (locker)
            {
                if (disposed)
                {
                    return;
                }

                // The base handler is outside the try, so an exception from it is not caught here.
                base.onCallMediaEvent(prm);

                try
                {
                    if (prm.ev.type == pjsua2.pjmedia_event_type.PJMEDIA_EVENT_FMT_CHANGED)
                    {
                        width = prm.ev.data.fmtChanged.newWidth;
                        height = prm.ev.data.fmtChanged.newHeight;
                    }

                    var evType = prm.ev.type;

                    // Trace output appears only while Sip message tracing is enabled.
                    if (Sip.Instance.SipMessageTraceEnabled)
                    {
                        Platform.Logging.Log.Debug($"SIP MEDIA Dump: mediaIndex={prm.medIdx}; event=\"{evType}\"; format=\"{width}x{height}\"; windowHandle={videoPointer};");
                    }

                    // With a window handle the new size is raised at once. Without one, it waits
                    // until onCallMediaState next calls RaiseVideoStateEvents.
                    if (evType == pjsua2.pjmedia_event_type.PJMEDIA_EVENT_FMT_CHANGED)
                    {
                        if (videoPointer != IntPtr.Zero)
                        {
                            OnInternalVideoInfoChanged(new Common.VideoInfoEventArgs(videoPointer, width, height));
                        }
                        else
                        {
                            // pending event
                            raiseMediaEventPending = true;
                        }
                    }
                }
                catch (Exception exc)
                {
                    Platform.Logging.Log.Error("Exception caught in onCallMediaEvent.", exc);
                }
            }
        }

        public override void onCallTsxState(pjsua2.OnCallTsxStateParam prm)
        {
            lock (locker)
            {
                if (disposed)
                {
                    return;
                }
                base.onCallTsxState(prm);

                // Defaults are set before the first block so the second block can use them; a
                // failure in the first block returns before the second runs.
                int pjsuaCallId = -1;
                pjsua2.TsxStateEvent? tsxState = null;
                string? method = null;
                string? rdata = null;
                int code = 0;
                pjsua2.CallInfo? callInfo = null;

                try
                {
                    callInfo = getInfo();
                    // callInfo.id is pjsua's numeric call index. It is used in the log lines and
                    // passed as the pjsipCallId of the contact-updated event; it is not the
                    // CrownCallId taken from the SIP message.
                    pjsuaCallId = callInfo.id; //pj2 call information
                    tsxState = prm.e.body.tsxState;
                    method = tsxState.tsx.method;
                    rdata = tsxState.src.rdata.wholeMsg; //complete body object
                    code = tsxState.tsx.statusCode;

                    // Any transaction with a valid value updates CrownCallId, including non-INVITE
                    // transactions.
                    var sipParser = new Common.SipParser(rdata);

                    if (sipParser.CrownCallIdOk)
                    {
                        CrownCallId = sipParser.CrownCallId; //puts the crow call id to the responsible variable;
                    }
                }
                catch (Exception exc)
                {
                    Platform.Logging.Log.Error("Exception caught in onCallTsxState block 1.", exc);
                    return;
                }
                try
                {
                    // An empty or null received message ends processing.
                    if (string.IsNullOrEmpty(rdata))
                    {
                        return;
                    }

                    if (Sip.Instance.SipMessageTraceEnabled)
                    {
                        Platform.Logging.Log.Debug($"SIP TSX Dump: WaitForSdpOffer={this.WaitForSdpOffer}; callId={pjsuaCallId}; method=\"{method}\"; message=\"{rdata}\"; remoteUri=\"{callInfo.remoteUri}\";");
                    }

                    if (method == SIP_INVITE)
                    {
                        if (string.IsNullOrEmpty(this.communicationId))
                        {
                            // Takes the number part of the From header. If ReadSipTags returns
                            // null, communicationId becomes null and a later INVITE tries again.
                            this.communicationId = this.ReadSipTags(rdata, "From: ")?[1];
                        }

                        if (WaitForSdpOffer)
                        {
                            // A 180 first reports no offer. If the same response carries SDP, the
                            // true report follows right after, since false to true still passes
                            // the event filter.
                            if (code == 180)
                            {
                                this.OnInternalSdpOfferStateChanged(false);
                            }

                            // A 183 with SDP also counts as an offer. The state moves to OK only
                            // once, so later responses with SDP do not raise again.
                            if ((code == 180 || code == 183) && rdata.Contains("Content-Type: application/sdp") && this.sdpOfferState == SDP_OFFER_STATE_NONE)
                            {
                                Platform.Logging.Log.Debug($"Got sdp offer: callID=\"{pjsuaCallId}\";");
                                this.sdpOfferState = SDP_OFFER_STATE_OK;

                                this.OnInternalSdpOfferStateChanged(true);
                            }

                            try
                            {
                                int length = "received=".Length;
                                int receivedindex = rdata.IndexOf("received=");
                                int fromindex = rdata.IndexOf("From: ");
                                if (tsxState.tsx.statusCode == 200 && receivedindex > -1 && receivedindex < fromindex)
                                {
                                    string ip = rdata.Substring(receivedindex + length, Math.Max(0, fromindex - receivedindex - length)).Trim();
                                    Platform.Logging.Log.Debug("SIP received IP address: ip=\"" + ip + "\";");

                                    // Only a change between two non-empty readings is logged as a
                                    // warning; nothing else is done about it.
                                    if (oldIp != string.Empty && !oldIp.Equals(ip))
                                    {
                                        Platform.Logging.Log.Warn($"IP address changed during call. Need to REFER call: oldIp=\"{oldIp}\"; newIp=\"{ip}\";");
                                    }
                                    oldIp = ip;
                                }
                            }
                            catch (Exception ex)
                            {
                                Platform.Logging.Log.Error("Exception caught analyzing IP address.", ex);
                            }
                        }

                        string newDisplayName = "";
                        string newDisplayNumber = "";

                        // The header that matches communicationId is the own side, and the other
                        // header gives the new contact. For example, From number 100, To number
                        // 200 and communicationId 100 yield the To header's name and 200.
                        if (rdata.Contains("From: ") && rdata.Contains("To: "))
                        {
                            string[]? fromTag = this.ReadSipTags(rdata, "From: ");
                            string[]? toTag = this.ReadSipTags(rdata, "To: ");

                            if (fromTag != null && toTag != null)
                            {
                                if (fromTag[1] == this.communicationId)
                                {
                                    newDisplayName = toTag[0];
                                    newDisplayNumber = toTag[1];

                                }
                                else if (toTag[1] == this.communicationId)
                                {
                                    newDisplayName = fromTag[0];
                                    newDisplayNumber = fromTag[1];
                                }
                            }

                            // Both name and number must be non-empty, so a header without a quoted
                            // or plain display name raises nothing.
                            if (newDisplayName != string.Empty && newDisplayNumber != string.Empty)
                            {
                                // This re-reads the name bytes as UTF-8, the same correction that
                                // is applied to the route name. It uses Windows-1252, like the
                                // route name.
                                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                                byte[] bytes = Encoding.GetEncoding(1252).GetBytes(newDisplayName);
                                newDisplayName = Encoding.UTF8.GetString(bytes);
                                Platform.Logging.Log.Info($"Call redirected: accountId=\"{((PjsipAccount)parent.Account!).internalSipAccount!.IdUri}\"; callId={pjsuaCallId}; newDisplayName=\"{newDisplayName}\"; newDisplayNumber=\"{newDisplayNumber}\";");

                                OnInternalContactUpdated(new Common.CallStateEventArgs(this.parent.Account!, pjsuaCallId, Common.CallState.CONTACT_UPDATED, newDisplayName, newDisplayNumber));
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    Platform.Logging.Log.Error("Exception caught in onCallTsxState block 2.", exc);
                }
            }
        }

        /// <summary>
        /// Returns the display name and user part from the line after the first occurrence of tag.
        /// It returns null if the tag is absent, if no &lt; or line break follows, or if parsing
        /// throws. Example: From: "Desk" &lt;sip:100@host&gt;;tag=1 gives Desk and 100.
        /// </summary>
        private string[]? ReadSipTags(string sipMessage, string tag)
        {
            try
            {
                string newDisplayName = "";
                string newDisplayNumber = "";

                if (!sipMessage.Contains(tag))
                {
                    return null;
                }

                string contact = sipMessage.Substring(sipMessage.IndexOf(tag) + tag.Length);

                // The < and line break checks cover the whole remaining message. A header line
                // without < therefore splits into one part and logs the warning.
                if (contact.Contains("<") && contact.Contains("\n"))
                {
                    contact = contact.Split('\n')[0];

                    string[] splitContact = contact.Split('<');

                    if (splitContact.Length > 1)
                    {
                        newDisplayName = splitContact[0].Replace("\"", "").Trim();
                        // The number is the text between < and the first >. A missing > makes
                        // Substring throw, which the catch turns into null.
                        newDisplayNumber = splitContact[1].Substring(0, splitContact[1].IndexOf(">")).Trim();

                        if (newDisplayNumber.StartsWith("sip:"))
                        {
                            // Strips the sip: prefix and everything from @ on: in sip:100@host the
                            // @ is at 7, so the length is 3 and the result is 100. Without an @
                            // the length is negative, Substring throws and null is returned.
                            int length = newDisplayNumber.IndexOf('@') - 4;
                            newDisplayNumber = newDisplayNumber.Substring(4, length);
                        }
                        return new string[] { newDisplayName, newDisplayNumber };
                    }
                    else
                    {
                        Platform.Logging.Log.Warn("Could not interprete sip-invite header. No \"<\" character found.");
                    }
                }
            }
            catch (Exception exc)
            {
                Platform.Logging.Log.Error("Exception caught in ReadSipTags.", exc);
            }
            return null;
        }

        /// <summary>
        /// Stream callbacks only toggle streamCreated under the lock and do not check disposed.
        /// </summary>
        public override void onStreamCreated(pjsua2.OnStreamCreatedParam prm)
        {
            lock (locker)
            {
                Platform.Logging.Log.Debug("InternalSIPCall stream created.");
                streamCreated = true;
            }
        }

        public override void onStreamDestroyed(pjsua2.OnStreamDestroyedParam prm)
        {
            lock (locker)
            {
                Platform.Logging.Log.Debug("InternalSIPCall stream destroyed.");
                streamCreated = false;
            }
        }
        #endregion

        #region Utility
        /// <summary>
        /// Wählt die Nummer <paramref name="numberToDial"/>
        /// </summary>
        /// <param name="numberToDial">Die zu wählende Nummer</param>
        /// <param name="param">Die Parameter für den Anruf</param>
        internal void DialOut(string numberToDial, pjsua2.CallOpParam param)
        {
            // Does nothing after dispose; CheckThread runs before the pjsua2 call.
            lock (locker)
            {
                if (disposed) return;

                Sip.Instance.CheckThread();
                // getId is read after makeCall, so PjsipCallId holds the id pjsua assigned to this
                // outgoing call.
                makeCall(numberToDial, param);

                PjsipCallId = getId(); // not used in pjsua2; so this is the way to remind call-ids
                this.WaitForSdpOffer = true; // when dialling out, we need to wait for the sdp offer from remote
            }
        }

        /// <summary>
        /// Verschickt ein DTMF Ton auf diesem Call
        /// </summary>
        /// <param name="digit"> Zu sendende DTMF Ton als string</param>
        internal void DialDtmf(string digit)
        {
            lock (locker)
            {
                if (disposed)
                    return;

                Sip.Instance.CheckThread();
                // The digit string goes to pjsua2 unchanged; nothing happens after dispose.
                dialDtmf(digit);
            }
        }

        /// <summary>
        /// Muted den Lautsprecher des Calls
        /// </summary>
        /// <param name="mute"></param>
        public void SetSpeakerMuted(bool mute)
        {
            lock (locker)
            {
                if (disposed)
                {
                    return;
                }
                Sip.Instance.CheckThread();

                // Only stops or restarts the call-to-playback path of active audio entries. The
                // capture-to-call path stays connected, and held entries are not touched.
                var callInfo = getInfo();

                for (uint i = 0; i < callInfo.media.Count; i++)
                {
                    var media = getMedia(i);

                    if (callInfo.media[(int)i].type == pjsua2.pjmedia_type.PJMEDIA_TYPE_AUDIO && media != null && callInfo.media[(int)i].status == pjsua2.pjsua_call_media_status.PJSUA_CALL_MEDIA_ACTIVE)
                    {
                        var call_med = pjsua2.AudioMedia.typecastFromMedia(media);

                        var audDevManager = Sip.Instance.Endpoint.audDevManager();

                        if (mute)
                        {
                            call_med.stopTransmit(audDevManager.getPlaybackDevMedia());
                        }
                        else
                        {
                            call_med.startTransmit(audDevManager.getPlaybackDevMedia());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changes levels rather than connections: 0 silences received and sent audio of every
        /// active or held audio entry, and 1 restores full level. It takes no lock itself and does
        /// not check disposed; onCallMediaState calls it while holding the lock.
        /// </summary>
        internal void MuteRxTx(bool mute)
        {
            var callInfo = getInfo();


            for (uint i = 0; i < callInfo.media.Count; i++)
            {
                var media = getMedia(i);

                if (callInfo.media[(int)i].type == pjsua2.pjmedia_type.PJMEDIA_TYPE_AUDIO &&
                    media != null)
                {
                    if (callInfo.media[(int)i].status == pjsua2.pjsua_call_media_status.PJSUA_CALL_MEDIA_ACTIVE ||
                        callInfo.media[(int)i].status == pjsua2.pjsua_call_media_status.PJSUA_CALL_MEDIA_LOCAL_HOLD ||
                        callInfo.media[(int)i].status == pjsua2.pjsua_call_media_status.PJSUA_CALL_MEDIA_REMOTE_HOLD)
                    {
                        pjsua2.AudioMedia.typecastFromMedia(media).adjustRxLevel(mute ? 0.0f : 1.0f);
                        pjsua2.AudioMedia.typecastFromMedia(media).adjustTxLevel(mute ? 0.0f : 1.0f);
                    }
                }
            }
        }

        internal void SetHold(bool hold, bool isCameraOn)
        {
            isHold = hold;
            // CallOpParam(true) starts from the default call settings. One video stream is
            // requested only when the camera is on, and isHold is stored first so the next
            // onCallMediaState mutes or unmutes with it.
            var prm = new pjsua2.CallOpParam(true);
            prm.opt.videoCount = isCameraOn ? 1U : 0U;

            if (hold)
            {

                // Hold goes through setHold, while unhold below sends a re-INVITE with the unhold
                // flag.
                setHold(prm);
            }
            else
            {

                // The flag is OR-ed in, so the other default flags stay set.
                prm.opt.flag |= (uint)pjsua2.pjsua_call_flag.PJSUA_CALL_UNHOLD;
                reinvite(prm);

                this.MosCalculator.ResetAfterHold(); // Ab hier läuft wieder media durch den call, daher MOS-Kalkulation wieder aktivieren
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Marks the call disposed and clears streamCreated under the lock before releasing the
        /// pjsua2 call, so callbacks waiting on locker see disposed and return. A second call
        /// returns at once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            lock (locker)
            {
                if (disposed)
                {
                    return;
                }
                Platform.Logging.Log.Debug("Disposing InternalSIPCall.");
                this.disposed = true;

                this.streamCreated = false;

                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
