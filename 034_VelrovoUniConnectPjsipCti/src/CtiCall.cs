/*
 * Adapts a call held by an external CTI call manager to the ISipCall interface, so the SIP layer
 * can handle it like a softphone call. The manager side pushes state in through UpdateCallData and
 * NotifyTermination. Each of these changes a private CtiCallData snapshot and raises Early,
 * Established or Terminated to subscribers. Answering, hanging up, forwarding and merging go back
 * to the ICtiManager, addressed by the call's CTI id. Media features have no effect here: they
 * return fixed values, do nothing or throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Cti
{
    public class CtiCall : ISipCall, IDisposable
    {
        /// <summary>
        /// Guards the replacement of callData in UpdateCallData, so the old snapshot and its dialed
        /// number are read at the same moment the new copy is stored.
        /// </summary>
        readonly object thisLock = new object();
        ISipAccount account;
        ICtiManager callManager;
        /// <summary>
        /// Snapshot of the manager's call record. It stays null until the first UpdateCallData, and
        /// every property that reads it needs that call to have happened first.
        /// </summary>
        CtiCallData callData;
        /// <summary>
        /// DateTime.Now ticks, set each time OnEstablished runs. A value of zero or less means the
        /// call has not been established yet, and DurationSeconds then reports 0.
        /// </summary>
        long connectTimeStamp;
        /// <summary>
        /// Id is the integer passed into CallStateEventArgs. The manager is addressed instead by
        /// the string CrownCallId taken from the call data.
        /// </summary>
        public CtiCall(ISipAccount account, ICtiManager callManager, int id)
        {
            this.account = account;
            this.callManager = callManager;
            Id = id;
        }

        /// <summary>
        /// Takes each new record from the manager. The previous snapshot and its dialed number are
        /// captured under thisLock together with the swap. The event is raised outside the lock,
        /// with arguments built from the stored copy.
        /// </summary>
        public void UpdateCallData(CtiCallData newCallData)
        {
            Log.Debug($"Updating calldata. Id:{newCallData.Id}; Name:\"{newCallData.DisplayName}\".", null, Tag.PJSIP, null, null);

            CtiCallData oldCallData;
            string oldDisplayNumber = "";
            lock (thisLock)
            {
                oldCallData = callData;
                if (callData != null)
                {
                    oldDisplayNumber = DisplayNumber;
                }
                // Stores a copy, so later changes the caller makes to its own object do not alter
                // this call's state.
                callData = new CtiCallData(newCallData);
            }

            // Raises an event only on the first update, on a state change, or when the dialed
            // number changed. For example, Ringing "100" followed by Ringing "100" raises nothing,
            // while a following Established raises Established once.
            if (oldCallData == null || oldCallData.CallState != newCallData.CallState || oldDisplayNumber != DisplayNumber)
            {
                // EarlyMedia and Terminated match no case, so they raise nothing here; Terminated
                // is raised only through NotifyTermination.
                switch (newCallData.CallState)
                {
                    case CallState.Dialing:
                    case CallState.Ringing:
                        OnEarly(new CallStateEventArgs(account, Id, CallState, DisplayName, DisplayNumber));
                        break;
                    case CallState.Established:
                        OnEstablished(new CallStateEventArgs(account, Id, CallState, DisplayName, DisplayNumber));
                        break;
                }
            }

        }

        /// <summary>
        /// Marks the stored snapshot Terminated, which turns IsActive false, then raises Terminated
        /// with the updated state. It needs a prior UpdateCallData.
        /// </summary>
        public void NotifyTermination()
        {
            Log.Debug($"Notify call termination. callId:{Id}; Name:\"{DisplayName}\".", null, Tag.PJSIP, null, null);
            callData.CallState = CallState.Terminated;
            OnTerminated(new CallStateEventArgs(account, Id, CallState, DisplayName, DisplayNumber));
        }

        #region ISipCall interface

        public ISipAccount Account => account;
        public CallState CallState => callData.CallState;
        public string CodecName => "";
        public string CrownCallId => callData.Id;
        public float CurrentMos => 0.0f;
        public string DisplayName => callData.DisplayName;
        public string DisplayNumber => callData.DialedNumber;
        /// <summary>
        /// Whole seconds since the last Established event. For example, 905,000,000 elapsed ticks
        /// divided by TicksPerSecond (10,000,000) give 90, with the fraction dropped.
        /// </summary>
        public int DurationSeconds => (connectTimeStamp <= 0L) ? 0 : (int)((DateTime.Now.Ticks - connectTimeStamp) / TimeSpan.TicksPerSecond);
        public int Id { get; private set; }
        public bool IsActive => callData.CallState != CallState.Terminated;
        public bool IsEstablished => callData.CallState == CallState.Established;
        public bool IsHold => false;
        public bool IsIncoming => !callData.IsOutgoing;
        public bool IsOutgoing => callData.IsOutgoing;
        /// <summary>
        /// Counts EarlyMedia as ringing, although UpdateCallData raises Early only for Dialing and
        /// Ringing.
        /// </summary>
        public bool IsRinging => callData.CallState == CallState.Ringing || callData.CallState == CallState.EarlyMedia;

        public bool IsVideoActive => false;

        public string RouteName => callData.RouteName;

        public bool ExtendedFunctionsEnabled => false;

        /// <summary>
        /// Of the events below, this class itself raises only Early, Established and Terminated;
        /// the rest are raised only through their protected virtual raisers.
        /// </summary>
        public event ItemEventHandler<bool> AudioStateChanged;
        protected virtual void OnAudioStateChanged(ItemEventArgs<bool> e)
        {
            Log.Debug($"Raising event \"OnAudioStateChanged\". State={e.Item};", null, Tag.PJSIP, null, null);
            this.AudioStateChanged?.Invoke(this, e);
        }

        public event ItemEventHandler<bool> CallOnHoldChanged;
        protected virtual void OnCallOnHoldChanged(ItemEventArgs<bool> e)
        {
            Log.Debug($"Raising event \"CallOnHoldChanged\". OnHold={e.Item};", null, Tag.PJSIP, null, null);
            this.CallOnHoldChanged?.Invoke(this, e);
        }

        public event EventHandler CodecChanged;
        protected virtual void OnCodecChanged(EventArgs e)
        {
            Log.Debug("Raising event \"CodecChanged\".", null, Tag.PJSIP, null, null);
            this.CodecChanged?.Invoke(this, e);
        }

        public event CallStateEventHandler ContactUpdated;
        protected virtual void OnContactUpdated(CallStateEventArgs e)
        {
            Log.Debug("Raising event \"ContactUpdated\".", null, Tag.PJSIP, null, null);
            this.ContactUpdated?.Invoke(this, e);
        }

        public event CallStateEventHandler Early;
        protected virtual void OnEarly(CallStateEventArgs e)
        {
            Log.Debug($"Raising event \"Early\". Id:{e.PjsipCallId}: Name=\"{e.DisplayName}\",", null, Tag.PJSIP, null, null);
            this.Early?.Invoke(this, e);
        }

        public event CallStateEventHandler Established;
        protected virtual void OnEstablished(CallStateEventArgs e)
        {
            Log.Debug($"Raising event \"Established\". Id:{e.PjsipCallId}: Name=\"{e.DisplayName}\",", null, Tag.PJSIP, null, null);
            // Restarts the duration clock, so a repeated Established event resets DurationSeconds
            // to zero.
            connectTimeStamp = DateTime.Now.Ticks;
            this.Established?.Invoke(this, e);
        }

        public event EventHandler MosAlert;
        protected virtual void OnMosAlert(EventArgs e)
        {
            Log.Debug("Raising event \"MosAlert\".", null, Tag.PJSIP, null, null);
            this.MosAlert?.Invoke(this, e);
        }

        public event EventHandler MosAlertCleared;
        protected virtual void OnMosAlertCleared(EventArgs e)
        {
            Log.Debug("Raising event \"MosAlertCleared\".", null, Tag.PJSIP, null, null);
            this.MosAlertCleared?.Invoke(this, e);
        }

        public event EventHandler RouteNameChanged;
        protected virtual void OnRouteNameChanged(EventArgs e)
        {
            Log.Debug("Raising event \"RouteNameChanged\".", null, Tag.PJSIP, null, null);
            this.RouteNameChanged?.Invoke(this, e);
        }

        public event ItemEventHandler<bool> SdpOfferStateChanged;
        protected virtual void OnSdpOfferStateChanged(ItemEventArgs<bool> e)
        {
            Log.Debug($"Raising event \"SdpOfferChanged\". SdpOffer:{e.Item};", null, Tag.PJSIP, null, null);
            this.SdpOfferStateChanged?.Invoke(this, e);
        }

        public event ItemEventHandler<bool> SrtpStateChanged;
        protected virtual void OnSrtpStateChanged(ItemEventArgs<bool> e)
        {
            Log.Debug($"Raising event \"SrtpStateChanged\". SrtpState:{e.Item};", null, Tag.PJSIP, null, null);
            this.SrtpStateChanged?.Invoke(this, e);
        }

        public event CallStateEventHandler Terminated;
        protected virtual void OnTerminated(CallStateEventArgs e)
        {
            Log.Debug($"Raising event \"Terminated\". Id:{e.PjsipCallId}; Name:\"{e.DisplayName}\";", null, Tag.PJSIP, null, null);
            this.Terminated?.Invoke(this, e);
        }

        public event ItemEventHandler<VideoInfoEventArgs> VideoInfoChanged;
        protected virtual void OnVideoInfoChanged(ItemEventArgs<VideoInfoEventArgs> e)
        {
            Log.Debug("Raising event \"VideoInfoChanged\".", null, Tag.PJSIP, null, null);
            this.VideoInfoChanged?.Invoke(this, e);
        }

        public event ItemEventHandler<bool> VideoStateChanged;
        protected virtual void OnVideoStateChanged(ItemEventArgs<bool> e)
        {
            Log.Debug("Raising event \"VideoStateChanged\".", null, Tag.PJSIP, null, null);
            this.VideoStateChanged?.Invoke(this, e);
        }

        public event EventHandler VideoWindowClosed;
        protected virtual void OnVideoWindowClosed(EventArgs e)
        {
            Log.Debug("Raising event \"VideoWindowClosed\".", null, Tag.PJSIP, null, null);
            this.VideoWindowClosed?.Invoke(this, e);
        }

        public event ItemEventHandler<IntPtr> VideoWindowOpened;
        protected virtual void OnVideoWindowOpened(ItemEventArgs<IntPtr> e)
        {
            Log.Debug("Raising event \"VideoWindowOpened\".", null, Tag.PJSIP, null, null);
            this.VideoWindowOpened?.Invoke(this, e);
        }

        // actions
        public void AnswerAudio()
        {
            Log.Debug($"Answering call. Id:{this.CrownCallId}; Name:\"{this.DisplayName}\";", null, Tag.PJSIP, null, null);
            // The manager is addressed by the CTI id, so answering relies on call data already
            // being set.
            this.callManager.AnswerCall(this.CrownCallId);
        }

        public void AnswerVideo()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Dial, SetHold, SetSpeakerMuted and UpdateMos are accepted and ignored, whereas the video
        /// and DTMF actions throw NotSupportedException.
        /// </summary>
        public void Dial()
        {
        }

        public void DialDtmf(string digit)
        {
            throw new NotSupportedException();
        }

        public void Hangup()
        {
            Log.Debug($"Hanging up call. Id:{this.CrownCallId}; Name:\"{this.DisplayName}\";", null, Tag.PJSIP, null, null);
            this.callManager.TerminateCall(this.CrownCallId);
        }

        /// <summary>
        /// Merges this call with the manager's one other open call. It goes ahead only when exactly
        /// two calls are open and one of them has a different id. The flags are the negated
        /// IsOutgoing values: an incoming leg passes true (call the target, then transfer) and an
        /// outgoing leg passes false (blind transfer). For example, with open calls {A incoming, B
        /// outgoing} and this call A, the result is MergeCalls(A, B, true, false). With one or
        /// three open calls, a warning is logged instead.
        /// </summary>
        public void Merge()
        {
            IEnumerable<CtiCallData> openCalls = this.callManager.GetOpenCalls();
            CtiCallData otherCall = openCalls.FirstOrDefault(c => c.Id != this.CrownCallId);
            if (openCalls.Count() == 2 && otherCall != null)
            {
                callManager.MergeCalls(this.CrownCallId, otherCall.Id, !IsOutgoing, !otherCall.IsOutgoing);
            }
            else
            {
                Log.Warn($"Could not merge calls. callCount={openCalls.Count()}; othercall={(otherCall == null ? "\"null\"" : otherCall.Id)};", null, Tag.PJSIP, null, null);
            }
        }

        public void MuteCamera()
        {
            throw new NotSupportedException();
        }

        public void SetHold(bool hold, bool autoHoldOthers = true)
        {
        }

        public void SetSpeakerMuted(bool mute)
        {
        }

        public void UnMuteCamera()
        {
            throw new NotSupportedException();
        }

        public void UpdateMos()
        {
        }

        public void Forward(string targetNumber)
        {
            Log.Debug($"Forwarding call. Id:{this.CrownCallId}; Name:\"{this.DisplayName}\"; TargetNumber:\"{targetNumber}\";", null, Tag.PJSIP, null, null);
            // IsIncoming becomes forwardCallee. An incoming call is forwarded by calling the
            // target first; an outgoing one is forwarded by blind transfer.
            this.callManager.ForwardCall(this.CrownCallId, targetNumber, IsIncoming);
        }



        #endregion

        #region IDisposable

        bool disposedValue;
        /// <summary>
        /// Only records disposal. A second call finds the flag set and does nothing, and no other
        /// member reads the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }
        #endregion
    }
}
