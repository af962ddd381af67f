/*
 * Mirrors one SIP call whose signalling and media run on the far side of a Citrix channel, keeping
 * a local copy of its state for the UI. The internal Notify methods take pushed updates (early,
 * confirmed, terminated, media, hold, MOS), change the local properties and raise the matching
 * events. The public call actions each send one CitrixMessage with the call id, wait for an Ack,
 * and log and throw InvalidOperationException when the Ack is not OK. UpdateMos asks for quality
 * data without waiting; NotifyMosUpdate turns MOS answers into alert events and a statistics log
 * line every fifth update. The video methods throw, and Dispose removes the call from its
 * RemoteAccount.
 */
using System;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Citrix.Proto;
using Velrovo.UniConnect.Pjsip.Common;

using Sip = Velrovo.UniConnect.Pjsip.Citrix.Sip;


namespace Velrovo.UniConnect.Pjsip.Citrix
{
    
    public class RemoteCall : CitrixRemoteObject, ISipCall, IDisposable
    {
        /// <summary>
        /// Empty until the first media notification; changed only when a notification brings a
        /// different codec name.
        /// </summary>
        public string CodecName { get; private set; } = "";

        public string CrownCallId { get; private set; } = "";

        /// <summary>
        /// Starts at the best score, so a call with no MOS answer yet reports 4.5 and never counts
        /// as red.
        /// </summary>
        public float CurrentMos { get; private set; } = PERFECT_MOS;

        public string DisplayName { get; private set; } = "";

        /// <summary>
        /// True from construction in both directions; cleared by NotifyConfirmed or
        /// NotifyTerminated.
        /// </summary>
        public bool IsRinging { get; private set; } = true;

        public string RouteName { get; private set; } = "";

        /// <summary>
        /// DateTime ticks of the first confirmation; 0 means the call has never been confirmed, and
        /// DurationSeconds then reports 0.
        /// </summary>
        private long connectTimeStamp;

        /// <summary>
        /// Starts at -1, so the first media notification with any other state raises
        /// AudioStateChanged.
        /// </summary>
        private int audioMediaState = -1;

        /// <summary>
        /// Null until the first media notification, which then raises SrtpStateChanged whatever its
        /// value; later ones raise it only on change.
        /// </summary>
        private bool? srtpState = null;

        /// <summary>
        /// Null until the first 180 or 183 media notification; tracked like srtpState but only on
        /// those provisional responses.
        /// </summary>
        private bool? sdpOffer = null;

        /// <summary>
        /// An average MOS strictly below this counts as red in NotifyMosUpdate.
        /// </summary>
        internal const float ALERT_THRESHOLD_RED = 3.0f;

        internal const float ALERT_THRESHOLD_YELLOW = 3.9f;

        internal const float PERFECT_MOS = 4.5f;

        /// <summary>
        /// Red state of the previous MOS update; alerts and clearings are only raised when this was
        /// true.
        /// </summary>
        private bool lastWasRed = false;

        /// <summary>
        /// This and the next four fields sum the per-update deltas since the last statistics log
        /// line and are reset to 0 when it is written.
        /// </summary>
        private long deltaStatRxPackets = 0;

        private long deltaStatTxPackets = 0;

        private long deltaStatRxBytes = 0;

        private long deltaStatTxBytes = 0;

        private long deltaStatDuration = 0;

        /// <summary>
        /// Count and sum of CurrentMos values since the last statistics log line, used to average
        /// every fifth update.
        /// </summary>
        private int mosCount = 0;

        private float mosSum = 0.0f;

        /// <summary>
        /// Incoming call: starts in CallState.Incoming with the caller details supplied by the
        /// remote side.
        /// </summary>
        public RemoteCall(ISipAccount account, int callId, string crownCallId, string displayName, string displayNumber)
        {
            Account = account;
            IsIncoming = true;
            ObjectId = callId;

            CrownCallId = crownCallId;
            DisplayName = displayName;
            DisplayNumber = displayNumber;

            CallState = CallState.Incoming;
        }

        /// <summary>
        /// Outgoing call: only prepared here in OutgoingInit; nothing is sent to the remote side
        /// until Dial is called.
        /// </summary>
        public RemoteCall(ISipAccount account, int callId, string numberToDial, bool hasVideo)
        {
            Account = account;
            IsIncoming = false;
            ObjectId = callId;
            IsVideoActive = hasVideo;
            DisplayNumber = numberToDial;
            CallState = CallState.OutgoingInit;
        }

        public ISipAccount Account { get; private set; }

        public CallState CallState { get; private set; }

        public string DisplayNumber { get; private set; }

        /// <summary>
        /// Whole seconds since first confirmation, truncated; e.g. 125,000,000 ticks elapsed /
        /// 10,000,000 ticks per second gives 12.
        /// </summary>
        public int DurationSeconds =>
            connectTimeStamp > 0 ? (int)((DateTime.Now.Ticks - connectTimeStamp) / TimeSpan.TicksPerSecond) : 0;

        public bool HasIncomingMosAlert { get; private set; }

        public bool HasOutgoingMosAlert { get; private set; }

        /// <summary>
        /// Same value as ObjectId, the id used in every message sent over the channel.
        /// </summary>
        public int Id => ObjectId;

        public bool IsActive { get; private set; }

        public bool IsEstablished { get; private set; }

        public bool IsHold { get; private set; }

        public bool IsIncoming { get; private set; }

        public bool IsOutgoing => !IsIncoming;

        public bool IsVideoActive { get; private set; }

        public bool ExtendedFunctionsEnabled => true;

        /// <summary>
        /// Early is raised before RouteName and CallState change, so its handlers still see the
        /// previous values; RouteNameChanged follows after both are set, even when the name is
        /// unchanged.
        /// </summary>
        internal void NotifyEarly(string routeName)
        {
            OnEarly(new CallStateEventArgs(Account, Id, CallState.Early, "", ""));
            RouteName = routeName;
            CallState = CallState.Early;
            OnRouteNameChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Flags and state are set before Established is raised so handlers see an established
        /// call; the timestamp is only taken once, so a repeated confirmation does not restart
        /// DurationSeconds.
        /// </summary>
        internal void NotifyConfirmed()
        {
            IsActive = true;
            IsEstablished = true;
            IsRinging = false;
            CallState = CallState.Established;
            if (connectTimeStamp == 0)
            {
                connectTimeStamp = DateTime.Now.Ticks;
            }
            OnEstablished(new CallStateEventArgs(Account, Id, CallState.Established, "", ""));
        }

        /// <summary>
        /// NotFound and BusyHere map to their own states, every other reason to Terminated; the
        /// event carries the resulting CallState.
        /// </summary>
        internal void NotifyTerminated(CallTerminationReason reason)
        {
            IsActive = false;
            IsEstablished = false;
            IsRinging = false;

            switch (reason)
            {
                case CallTerminationReason.NotFound:
                    CallState = CallState.NotFound;
                    break;
                case CallTerminationReason.BusyHere:
                    CallState = CallState.Busy;
                    break;
                default:
                    CallState = CallState.Terminated;
                    break;
            }

            OnTerminated(new CallStateEventArgs(Account, Id, CallState, "", ""));
        }

        /// <summary>
        /// Compares each field with the stored value and raises an event only for fields that
        /// changed, apart from the first SRTP and SDP values, which are always reported.
        /// </summary>
        internal void NotifyCallMediaState(CallMediaStateNotification notification)
        {
            if (CodecName != notification.CodecName)
            {
                CodecName = notification.CodecName;
                OnCodecChanged(EventArgs.Empty);
            }

            // MediaState 1 is reported as audio on (true); any other value as off, e.g. a change
            // from 1 to 2 raises the event with false.
            if (audioMediaState != notification.MediaState)
            {
                audioMediaState = notification.MediaState;
                OnAudioStateChanged(new ItemEventArgs<bool>(notification.MediaState == 1));
            }

            if (srtpState == null || srtpState != notification.SrtpActive)
            {
                srtpState = notification.SrtpActive;
                OnSrtpStateChanged(new ItemEventArgs<bool>(srtpState.Value));
            }

            // SDP offer state is only taken from 180 Ringing and 183 Session Progress responses;
            // other statuses leave it untouched.
            if (notification.SipStatus == 180 || notification.SipStatus == 183)
            {
                if (sdpOffer == null || sdpOffer != notification.SdpOffer)
                {
                    sdpOffer = notification.SdpOffer;
                    OnSdpOfferStateChanged(new ItemEventArgs<bool>(sdpOffer.Value));
                }
            }

            // An empty name or number in the notification means no value and never clears the
            // stored one; ContactUpdated is raised once even when both change, with UnknownState
            // because it is not a state change.
            bool contactUpdated = false;
            if (notification.DisplayName != "" && DisplayName != notification.DisplayName)
            {
                DisplayName = notification.DisplayName;
                contactUpdated = true;

            }
            if (notification.DisplayNumber != "" && DisplayNumber != notification.DisplayNumber)
            {
                DisplayNumber = notification.DisplayNumber;
                contactUpdated = true;
            }

            if (contactUpdated)
            {
                OnContactUpdated(new CallStateEventArgs(Account, Id, CallState.UnknownState, DisplayName, DisplayNumber));
            }
        }

        /// <summary>
        /// Raises CallOnHoldChanged on every notification, even when the hold state did not change.
        /// </summary>
        internal void NotifyCallHoldState(HoldStateChangedNotification notification)
        {
            IsHold = notification.IsHold;
            OnCallOnHoldChanged(new ItemEventArgs<bool>(IsHold));
        }

        /// <summary>
        /// Alerts need two red updates in a row: with averages 2.8, 2.5, 3.4, the first only sets
        /// lastWasRed, the second raises MosAlert with per-direction flags, and the third raises
        /// MosAlertCleared.
        /// </summary>
        internal void NotifyMosUpdate(MosUpdateAnswer mos)
        {
            CurrentMos = mos.AverageMos;
            bool isRed = CurrentMos < ALERT_THRESHOLD_RED;
            if (lastWasRed)
            {
                if (isRed)
                {
                    HasIncomingMosAlert = mos.RxMos < ALERT_THRESHOLD_RED;
                    HasOutgoingMosAlert = mos.TxMos < ALERT_THRESHOLD_RED;
                    OnMosAlert(EventArgs.Empty);
                }
                else
                {
                    OnMosAlertCleared(EventArgs.Empty);
                }
            }

            // Stored after the checks above so the next update compares against this one.
            lastWasRed = isRed;

            // Accumulate live stat data
            deltaStatDuration += mos.DurationDelta;
            deltaStatRxPackets += mos.RxPacketsDelta;
            deltaStatTxPackets += mos.TxPacketsDelta;
            deltaStatRxBytes += mos.RxBytesDelta;
            deltaStatTxBytes += mos.TxBytesDelta;

            // Evaluate every n events and print latest mos
            mosSum += CurrentMos;
            ++mosCount;
            if (mosCount >= 5)
            {
                var avgMos = mosSum / mosCount;
                mosCount = 0;
                mosSum = 0;

                // Shows the totals from this answer with the summed deltas in parentheses; the
                // duration is padded to four digits (850 becomes 0850) and MOS values get two
                // decimals.
                string str = $"Call statistics for the last {deltaStatDuration:0000}ms: callId={ObjectId}; tx={mos.TxPackets} ({deltaStatTxPackets}); rx={mos.RxPackets} ({deltaStatRxPackets}); txBytes={mos.TxBytes} ({deltaStatTxBytes}); rxBytes={mos.RxBytes} ({deltaStatRxBytes}); duration={DurationSeconds}s; codec=\"{CodecName}\"; mosTx={mos.TxMos:n2}; mosRx={mos.RxMos:n2}; avgMos={avgMos:n2};";
                // Reset only after the string is built, so the log line holds the deltas of all
                // five updates.
                deltaStatDuration = 0;
                deltaStatTxPackets = 0;
                deltaStatRxPackets = 0;
                deltaStatTxBytes = 0;
                deltaStatRxBytes = 0;

                Log.Info(str, tag: Tag.Sip);
            }
        }

        /// <summary>
        /// Every event below is raised through a protected virtual On method that logs a debug line
        /// and invokes the handlers only if any are subscribed.
        /// </summary>
        public event ItemEventHandler<bool>? AudioStateChanged;

        protected virtual void OnAudioStateChanged(ItemEventArgs<bool> e)
        {
            Log.Debug($"Raising event \"{nameof(AudioStateChanged)}\".", tag: Tag.Sip);
            AudioStateChanged?.Invoke(this, e);
        }

        public event ItemEventHandler<bool>? CallOnHoldChanged;

        protected virtual void OnCallOnHoldChanged(ItemEventArgs<bool> e)
        {
            Log.Debug($"Raising event \"{nameof(CallOnHoldChanged)}\".", tag: Tag.Sip);
            CallOnHoldChanged?.Invoke(this, e);
        }

        public event EventHandler? CodecChanged;

        protected virtual void OnCodecChanged(EventArgs e)
        {
            Log.Debug($"Raising event \"{nameof(CodecChanged)}\".", tag: Tag.Sip);
            CodecChanged?.Invoke(this, e);
        }

        public event CallStateEventHandler? ContactUpdated;

        protected virtual void OnContactUpdated(CallStateEventArgs e)
        {
            Log.Debug($"Raising event \"{nameof(ContactUpdated)}\".", tag: Tag.Sip);
            ContactUpdated?.Invoke(this, e);
        }

        public event CallStateEventHandler? Early;

        protected virtual void OnEarly(CallStateEventArgs e)
        {
            Log.Debug($"Raising event \"{nameof(Early)}\".", tag: Tag.Sip);
            Early?.Invoke(this, e);
        }

        public event CallStateEventHandler? Established;

        protected virtual void OnEstablished(CallStateEventArgs e)
        {
            Log.Debug($"Raising event \"{nameof(Established)}\".", tag: Tag.Sip);
            Established?.Invoke(this, e);
        }

        public event EventHandler? MosAlert;

        protected virtual void OnMosAlert(EventArgs e)
        {
            Log.Debug($"Raising event \"{nameof(MosAlert)}\".", tag: Tag.Sip);
            MosAlert?.Invoke(this, e);
        }

        public event EventHandler? MosAlertCleared;

        protected virtual void OnMosAlertCleared(EventArgs e)
        {
            Log.Debug($"Raising event \"{nameof(MosAlertCleared)}\".", tag: Tag.Sip);
            MosAlertCleared?.Invoke(this, e);
        }

        public event EventHandler? RouteNameChanged;

        protected virtual void OnRouteNameChanged(EventArgs e)
        {
            Log.Debug($"Raising event \"{nameof(RouteNameChanged)}\".", tag: Tag.Sip);
            RouteNameChanged?.Invoke(this, e);
        }

        public event ItemEventHandler<bool>? SdpOfferStateChanged;

        protected virtual void OnSdpOfferStateChanged(ItemEventArgs<bool> e)
        {
            Log.Debug($"Raising event \"{nameof(SdpOfferStateChanged)}\".", tag: Tag.Sip);
            SdpOfferStateChanged?.Invoke(this, e);
        }

        public event ItemEventHandler<bool>? SrtpStateChanged;

        protected virtual void OnSrtpStateChanged(ItemEventArgs<bool> e)
        {
            Log.Debug($"Raising event \"{nameof(SrtpStateChanged)}\".", tag: Tag.Sip);
            SrtpStateChanged?.Invoke(this, e);
        }

        public event CallStateEventHandler? Terminated;

        protected virtual void OnTerminated(CallStateEventArgs e)
        {
            Log.Debug($"Raising event \"{nameof(Terminated)}\".", tag: Tag.Sip);
            Terminated?.Invoke(this, e);
        }

        public event ItemEventHandler<VideoInfoEventArgs>? VideoInfoChanged;

        protected virtual void OnVideoInfoChanged(ItemEventArgs<VideoInfoEventArgs> e)
        {
            Log.Debug($"Raising event \"{nameof(VideoInfoChanged)}\".", tag: Tag.Sip);
            VideoInfoChanged?.Invoke(this, e);
        }

        public event ItemEventHandler<bool>? VideoStateChanged;

        protected virtual void OnVideoStateChanged(ItemEventArgs<bool> e)
        {
            Log.Debug($"Raising event \"{nameof(VideoStateChanged)}\".", tag: Tag.Sip);
            VideoStateChanged?.Invoke(this, e);
        }

        public event EventHandler? VideoWindowClosed;

        protected virtual void OnVideoWindowClosed(EventArgs e)
        {
            Log.Debug($"Raising event \"{nameof(VideoWindowClosed)}\".", tag: Tag.Sip);
            VideoWindowClosed?.Invoke(this, e);
        }

        public event ItemEventHandler<IntPtr>? VideoWindowOpened;

        protected virtual void OnVideoWindowOpened(ItemEventArgs<IntPtr> e)
        {
            Log.Debug($"Raising event \"{nameof(VideoWindowOpened)}\".", tag: Tag.Sip);
            VideoWindowOpened?.Invoke(this, e);
        }

        /// <summary>
        /// Only requests the answer; the local state stays Incoming until NotifyConfirmed arrives.
        /// The null-conditional reads keep the error text buildable when no Ack came back.
        /// </summary>
        public void AnswerAudio()
        {
            Ack ack = CitrixChannel.SendMessage<Ack>(new CitrixMessage
            {
                AnswerAudioAction = new AnswerAudioAction
                {
                    CallId = ObjectId
                }
            }, "AnswerAudio", 5000);

            if (CitrixChannel.IsAckOk(ack))
            {
                Log.Info($"Successfully performed AnswerAudioAction on remote call: id=\"{ObjectId}\";", tag: Tag.Sip);
            }
            else
            {
                string errorMessage = $"Remote AnswerAudioAction of call failed: id=\"{ObjectId}\"; message=\"{ack?.StatusMessage}\"; status={ack?.StatusCode};";
                Exception ex = new InvalidOperationException(errorMessage);
                Log.Error(errorMessage, ex, tag: Tag.Sip);
                throw ex;
            }
        }

        /// <summary>
        /// AnswerVideo, MuteCamera and UnMuteCamera throw for every call in this implementation.
        /// </summary>
        public void AnswerVideo()
        {
            throw new InvalidOperationException("Video is currently not supported in citrix implementation.");
        }

        /// <summary>
        /// Sends only the call id; the number given to the constructor is not part of this message.
        /// </summary>
        public void Dial()
        {
            Ack ack = CitrixChannel.SendMessage<Ack>(new CitrixMessage
            {
                DialAction = new DialAction
                {
                    CallId = ObjectId
                }
            }, "Dial", 5000);

            if (CitrixChannel.IsAckOk(ack))
            {
                Log.Info($"Successfully performed DialAction on remote call: id=\"{ObjectId}\";", tag: Tag.Sip);
            }
            else
            {
                string errorMessage = $"Remote DialAction of call failed: id=\"{ObjectId}\"; message=\"{ack?.StatusMessage}\"; status={ack?.StatusCode};";
                Exception ex = new InvalidOperationException(errorMessage);
                Log.Error(errorMessage, ex, tag: Tag.Sip);
                throw ex;
            }
        }

        /// <summary>
        /// The digit is passed on as given, with no check on this side.
        /// </summary>
        public void DialDtmf(string digit)
        {
            Ack ack = CitrixChannel.SendMessage<Ack>(new CitrixMessage
            {
                DialDtmfAction = new DialDtmfAction
                {
                    CallId = ObjectId,
                    Digit = digit
                }
            }, "DialDtmf", 5000);

            if (CitrixChannel.IsAckOk(ack))
            {
                Log.Info($"Successfully performed DialDtmfAction on remote call: id=\"{ObjectId}\";", tag: Tag.Sip);
            }
            else
            {
                string errorMessage = $"Remote DialDtmfAction of call failed: id=\"{ObjectId}\"; message=\"{ack?.StatusMessage}\"; status={ack?.StatusCode};";
                Exception ex = new InvalidOperationException(errorMessage);
                Log.Error(errorMessage, ex, tag: Tag.Sip);
                throw ex;
            }
        }

        /// <summary>
        /// On success Terminated is raised and the call is removed from its account at once,
        /// without waiting for NotifyTerminated; the flags and CallState are not changed here, and
        /// the cast throws if Account is not a RemoteAccount.
        /// </summary>
        public void Hangup()
        {
            Ack ack = CitrixChannel.SendMessage<Ack>(new CitrixMessage
            {
                HangUpAction = new HangUpAction
                {
                    CallId = ObjectId
                }
            }, "Hangup", 5000);

            if (CitrixChannel.IsAckOk(ack))
            {
                OnTerminated(new CallStateEventArgs(Account, Id, CallState.Terminated, "", ""));
                ((RemoteAccount)Account).RemoveCall(this);
                Log.Info($"Successfully performed HangUpAction on remote call: id=\"{ObjectId}\";", tag: Tag.Sip);
            }
            else
            {
                string errorMessage = $"Remote HangupAction of call failed: id=\"{ObjectId}\"; message=\"{ack?.StatusMessage}\"; status={ack?.StatusCode};";
                Exception ex = new InvalidOperationException(errorMessage);
                Log.Error(errorMessage, ex, tag: Tag.Sip);
                throw ex;
            }
        }

        /// <summary>
        /// Includes the account id so the remote side can find the calls to merge.
        /// </summary>
        public void Merge()
        {
            Ack ack = CitrixChannel.SendMessage<Ack>(new CitrixMessage
            {
                CallMergeAction = new CallMergeAction
                {
                    AccountId = Account.Id,
                    CallId = ObjectId,
                }
            }, "Merge", 5000);

            if (CitrixChannel.IsAckOk(ack))
            {
                Log.Info($"Successfully performed merge action on remote call: id=\"{ObjectId}\"; accountId=\"{Account.Id};", tag: Tag.Sip);
            }
            else
            {
                string errorMessage = $"Remote CallMergeAction of call failed: id=\"{ObjectId}\"; message=\"{ack?.StatusMessage}\"; status={ack?.StatusCode};";
                Exception ex = new InvalidOperationException(errorMessage);
                Log.Error(errorMessage, ex, tag: Tag.Sip);
                throw ex;
            }
        }

        /// <summary>
        /// The target number is forwarded as given, together with account and call id.
        /// </summary>
        public void Forward(string targetNumber)
        {
            Ack ack = CitrixChannel.SendMessage<Ack>(new CitrixMessage
            {
                ForwardAction = new ForwardAction
                {
                    AccountId = Account.Id,
                    CallId = ObjectId,
                    TargetNumber = targetNumber
                }
            }, "Forward", 5000);

            if (CitrixChannel.IsAckOk(ack))
            {
                Log.Info($"Successfully performed forward action on remote call: id=\"{ObjectId}\";", tag: Tag.Sip);
            }
            else
            {
                string errorMessage = $"Remote ForwardAction of call failed: id=\"{ObjectId}\"; message=\"{ack?.StatusMessage}\"; status={ack?.StatusCode};";
                Exception ex = new InvalidOperationException(errorMessage);
                Log.Error(errorMessage, ex, tag: Tag.Sip);
                throw ex;
            }
        }

        /// <summary>
        /// On success CallOnHoldChanged is raised with the requested value, but IsHold is only
        /// updated by NotifyCallHoldState, so UpdateMos keeps using the last reported hold state.
        /// </summary>
        public void SetHold(bool hold, bool autoHoldOthers = true)
        {
            Ack ack = CitrixChannel.SendMessage<Ack>(new CitrixMessage
            {
                CallHoldAction = new CallHoldAction
                {
                    AccountId = Account.Id,
                    CallId = ObjectId,
                    Hold = hold,
                    AutoHoldOthers = autoHoldOthers
                }
            }, "SetHold", 5000);

            if (CitrixChannel.IsAckOk(ack))
            {
                Log.Info($"Successfully performed hold action on remote call: id=\"{ObjectId}\"; hold=\"{hold};", tag: Tag.Sip);
                OnCallOnHoldChanged(new ItemEventArgs<bool>(hold));
            }
            else
            {
                string errorMessage = $"Remote CallHoldAction of call failed: id=\"{ObjectId}\"; message=\"{ack?.StatusMessage}\"; status={ack?.StatusCode};";
                Exception ex = new InvalidOperationException(errorMessage);
                Log.Error(errorMessage, ex, tag: Tag.Sip);
                throw ex;
            }
        }

        /// <summary>
        /// Keeps no local mute state and raises no event; only the Ack is checked.
        /// </summary>
        public void SetSpeakerMuted(bool mute)
        {
            Ack ack = CitrixChannel.SendMessage<Ack>(new CitrixMessage
            {
                CallMuteSpeakerAction = new CallMuteSpeakerAction
                {
                    AccountId = Account.Id,
                    CallId = ObjectId,
                    Mute = mute
                }
            }, "SetSpeakerMuted", 5000);

            if (CitrixChannel.IsAckOk(ack))
            {
                Log.Info($"Successfully performed speaker mute action on remote call: id=\"{ObjectId}\"; mute=\"{mute};", tag: Tag.Sip);
            }
            else
            {
                string errorMessage = $"Remote CallMuteSpeakerAction of call failed: id=\"{ObjectId}\"; message=\"{ack?.StatusMessage}\"; status={ack?.StatusCode};";
                Exception ex = new InvalidOperationException(errorMessage);
                Log.Error(errorMessage, ex, tag: Tag.Sip);
                throw ex;
            }
        }

        public void MuteCamera()
        {
            throw new InvalidOperationException("Video is currently not supported in citrix implementation.");
        }

        public void UnMuteCamera()
        {
            throw new InvalidOperationException("Video is currently not supported in citrix implementation.");
        }

        /// <summary>
        /// Sends nothing unless the call is established and not on hold; no Ack is awaited, so a
        /// failed request is neither logged nor thrown here.
        /// </summary>
        public void UpdateMos()
        {
            if (IsEstablished && !IsHold)
            {
                // Mos update is async, because we don't care about the bool response
                CitrixChannel.SendMessageAsync(new CitrixMessage
                {
                    MosUpdateAction = new MosUpdateAction
                    {
                        CallId = ObjectId
                    }
                }, "UpdateMos");
            }
        }

        /// <summary>
        /// Set on the first Dispose call so that removal from the account runs at most once.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// The flag is set before any work, so a second call returns at once; with disposing false
        /// nothing else happens. Sip.Instance.CheckThread runs before the call is removed from its
        /// RemoteAccount.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposedValue)
            {
                return;
            }
            disposedValue = true;

            if (disposing)
            {
                Log.Debug($"Disposing RemoteCall.", tag: Tag.Citrix);

                Sip.Instance.CheckThread();
                ((RemoteAccount)Account).RemoveCall(this);
            }
        }

        /// <summary>
        /// Public entry point; runs the managed cleanup path of Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
    }
}
