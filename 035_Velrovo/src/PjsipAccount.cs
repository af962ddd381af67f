/*
 * Wraps a pjsua2 account object and turns its registration and incoming-call callbacks into
 * account-level events, while keeping a table of calls keyed by pjsip call id. An incoming call is
 * answered with Ringing or Busy Here and stored in the table. Both incoming calls and outgoing
 * calls made through MakeCall subscribe to Established and Terminated, which raise
 * CallCountChanged, and termination also removes the call from the table. Most members first call
 * Sip.Instance.CheckThread. Disconnect clears the calls and unregisters, then disposes the
 * internal account on a separate thread after a short delay, so it returns before disposal
 * finishes.
 */
using System;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using pjsua2;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Windows
{
    public class PjsipAccount : ISipAccount, IDisposable
    {
        /// <summary>
        /// Reads through internalSipAccount on every access with no null check, so it throws a
        /// NullReferenceException when that field is null, unlike the null-tolerant properties
        /// further down.
        /// </summary>
        private AccountConfig accountConfig { get { return internalSipAccount.AccountConfig; } }
        internal InternalSIPAccount internalSipAccount;
        /// <summary>
        /// Keyed by pjsip call id; most members lock on this dictionary instance itself before
        /// reading or changing it.
        /// </summary>
        private readonly Dictionary<int, PjsipCall> activeCalls = [];

        private const int CONNECT_RETRY_WAIT_MILLIS = 1000;

        public PjsipAccount(string username, string realm, string host, string password, string transport, bool lockCodec)
        {
            internalSipAccount = new InternalSIPAccount(this, username, realm, host, password, transport, lockCodec);
            // The handlers are attached only after the InternalSIPAccount constructor returns, so
            // any event raised inside that constructor does not reach this class.
            internalSipAccount.InternalIncomingCall += InternalSipAccount_InternalIncomingCall;
            internalSipAccount.InternalRegStateChanged += InternalSipAccount_InternalRegStateChanged;
        }

        /// <summary>
        /// Each of these getters falls back to "", 0 or false when internalSipAccount is null
        /// instead of throwing.
        /// </summary>
        public string Username { get { return internalSipAccount?.Username ?? ""; } }
        public string Password { get { return internalSipAccount?.Password ?? ""; } }
        public string Realm { get { return internalSipAccount?.Realm ?? ""; } }
        public string Host { get { return internalSipAccount?.Host ?? ""; } }
        public string Transport { get { return internalSipAccount?.Transport ?? ""; } }
        public long Port { get { return internalSipAccount?.Port ?? 0; } }
        public bool AllowContactRewrite { get { return internalSipAccount?.AllowContactRewrite ?? false; } }

        public string IdUri
        {
            get
            {
                try
                {
                    // Any exception from the thread check or from reading the config is logged and
                    // turned into an empty string rather than propagated.
                    Sip.Instance.CheckThread();
                    return internalSipAccount?.AccountConfig?.idUri ?? "";
                }
                catch (Exception e)
                {
                    Log.Error($"Exception caught in IdUri: accountId=\"{Id}\";", Tag.UNICONNECT, e);
                    return "";
                }
            }
        }

        public int Id
        {
            get
            {
                try
                {
                    Sip.Instance.CheckThread();
                    // -1 stands for both "no internal account" and "lookup failed", which is the
                    // same value AddCall warns about.
                    return internalSipAccount?.getId() ?? -1;
                }
                catch (Exception e)
                {
                    Log.Error($"Exception caught in Id: accountIdUri=\"{IdUri}\";", Tag.UNICONNECT, e);
                    return -1;
                }
            }
        }

        public bool IsConnected { get => internalSipAccount.IsConnected; }

        public ISipCall GetCall(int callId)
        {
            lock (activeCalls)
            {
                // Unknown ids yield null rather than a KeyNotFoundException.
                return activeCalls.ContainsKey(callId) ? activeCalls[callId] : null;
            }
        }

        public ISipCall GetActiveCall()
        {
            lock (activeCalls)
            {
                // When no call matches, FirstOrDefault returns a default pair whose Value is null,
                // so the method returns null if the table is empty or every call is on hold. With
                // several unheld calls the pick follows dictionary enumeration order, which is not
                // guaranteed.
                var call = activeCalls.FirstOrDefault(c => !c.Value.IsHold);
                return call.Value;
            }
        }

        public List<ISipCall> GetCalls()
        {
            List<PjsipCall> callList;
            lock (activeCalls)
            {
                // The values are copied under the lock and cast outside it, so callers can iterate
                // the result without holding the lock.
                callList = [.. activeCalls.Values];
            }

            return callList.Cast<ISipCall>().ToList();
        }

        public int GetCallCount(bool establishedOnly = false)
        {
            lock (activeCalls)
            {
                // With the default argument every entry counts, including ringing and held calls.
                // With establishedOnly set, only calls whose IsEstablished is true count.
                return establishedOnly ? activeCalls.Count(c => c.Value.IsEstablished) : activeCalls.Count;
            }
        }

        internal void RemoveCall(ISipCall call)
        {
            RemoveCall(call.Id);
        }
        internal void RemoveCall(int callId)
        {
            lock (activeCalls)
            {
                // Removing an id that is not present does nothing, so removing the same call twice
                // has no effect.
                if (activeCalls.ContainsKey(callId))
                {
                    activeCalls.Remove(callId);
                }
            }
        }

        internal void AddCall(ISipCall call)
        {
            lock (activeCalls)
            {
                if (call.Id == -1)
                {
                    Log.Warn("Adding callid -1! This is a bug!", Tag.UNICONNECT);
                }
                else
                {
                    Log.Info($"Adding call to activeCallsList: id={call.Id};", Tag.UNICONNECT);
                }

                // add call even if id is wrong
                activeCalls[call.Id] = (PjsipCall)call;
            }
        }

        internal bool ContainsCall(int callId)
        {
            lock (activeCalls)
            {
                return activeCalls.ContainsKey(callId);
            }
        }

        public bool HasVideoCall()
        {
            lock (activeCalls)
            {
                return activeCalls.Any(c => c.Value.IsVideoActive);
            }
        }

        public bool HasRingingCall()
        {
            lock (activeCalls)
            {
                return activeCalls.Any(c => c.Value.IsRinging);
            }
        }

        public ISipCall GetRingingCall()
        {
            lock (activeCalls)
            {
                return activeCalls.Values.FirstOrDefault(c => c.IsRinging);
            }
        }

        /// <summary>
        /// Empties the table one entry at a time. Each pass takes the first entry, hangs it up if
        /// it is ringing or active, and removes it by key. Hangup failures are swallowed
        /// separately, so a failing hangup still lets the removal run.
        /// </summary>
        public void CleanupAllCalls()
        {
            Sip.Instance.CheckThread();

            Log.Debug("Entering CleanupAllCalls().", Tag.UNICONNECT);
            while (activeCalls.Count > 0)
            {
                try
                {
                    // get the first call in dict
                    var firstCall = activeCalls.First();
                    var call = firstCall.Value;

                    Log.Debug($"Deleting call: callId={call.Id};", Tag.UNICONNECT);

                    // make sure the call gets hung up if it is ringing or active
                    if (call.IsRinging || call.IsActive)
                    {
                        try
                        {
                            call.Hangup();
                        }
                        catch { }
                    }

                    // remove the call from the dict
                    RemoveCall(firstCall.Key);
                }
                catch { }
            }
            activeCalls.Clear();
        }

        private void InternalSipAccount_InternalRegStateChanged(object sender, ItemEventArgs<OnRegStateParam> e)
        {
            Log.Debug($"Received sip transport layer event \"RegStateChanged\": idUri=\"{IdUri}\"; isOnline={IsConnected}; status={e.Item.status}; statusCode=\"{e.Item.code}\";", Tag.UNICONNECT);
            // IsConnected is read when the event arrives, and the numeric status code is passed on
            // as a string.
            OnAccountStateChanged(new AccountStateEventArgs(IsConnected, e.Item.code.ToString(), e.Item.status));
        }

        private void InternalSipAccount_InternalIncomingCall(object sender, ItemEventArgs<OnIncomingCallParam> e)
        {
            int pjsipCallId = -1;
            try
            {
                Sip.Instance.CheckThread();

                // Video is offered only when the SDP contains "m=video" and the table holds no
                // calls at all, so any existing call makes the new call audio-only. The count is
                // taken before AddCall, so the new call is not yet included.
                bool hasVideo = e.Item.rdata.wholeMsg.Contains("m=video") && GetCallCount(false) == 0;
                Log.Debug($"Received sip transport layer event \"IncomingCall\": idUri=\"{IdUri}\"; callId={e.Item.callId}; isVideoCall={hasVideo};", Tag.UNICONNECT);

                // important: save the id here because it gets reset after SetHold(true)
                pjsipCallId = e.Item.callId;
                CallOpParam prm = new CallOpParam();

                // decline while another call is ringing or a conference is active
                if (HasRingingCall() || Sip.Instance.IsConferenceActive)
                {
                    Log.Info("Declining incoming call because another call is incoming ringing or an active conference.", Tag.UNICONNECT);
                    // A busy call still goes through creation, insertion into the table and Answer
                    // below. Only the IncomingCall event at the end is skipped for it.
                    prm.statusCode = pjsip_status_code.PJSIP_SC_BUSY_HERE;
                }
                else
                {
                    prm.statusCode = pjsip_status_code.PJSIP_SC_RINGING;
                }

                // Add custom user agent header
                prm.txOption.headers.Add(Sip.Instance.GetUserAgentHeader());

                // create a new call instance and answer
                PjsipCall call = new PjsipCall(this, pjsipCallId, hasVideo, GetCommunicationId(e.Item.rdata.wholeMsg));
                AddCall(call);

                call.Established += this.Call_Established;
                call.Terminated += this.Call_Terminated;
                // Answer is sent with the status chosen above and the user agent header added to
                // prm.
                call.Answer(prm);

                // check call is auto answer call example is false "Alert-Info: <sip:127.0.0.1>;info=alert-internal"
                if (e.Item.rdata.wholeMsg.Contains("Alert-Info:") && e.Item.rdata.wholeMsg.Contains("info=alert-autoanswer"))
                {
                    call.AnswerAudio();
                }

                // if answering was successful, trigger the incoming call event
                if (prm.statusCode != pjsip_status_code.PJSIP_SC_BUSY_HERE)
                {
                    SipParser sipParser = new SipParser(e.Item.rdata.wholeMsg);
                    // The display name is re-encoded as Latin-1 bytes and decoded as UTF-8, which
                    // repairs UTF-8 text that was read as Latin-1. For example, "Ã¼" becomes bytes
                    // C3 BC, which decode to "ü".
                    var textBytes = Encoding.Latin1.GetBytes(sipParser.NameFrom);
                    var name = Encoding.UTF8.GetString(textBytes);

                    // Uses the id saved before Answer, following the reset noted above.
                    OnIncomingCall(new IncomingCallEventArgs(pjsipCallId, sipParser.CrownCallId, name, sipParser.NumberFrom));
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Error on incoming call: accountUri=\"{IdUri}\"; callId={pjsipCallId};", Tag.UNICONNECT, ex);
            }
        }

        private string GetCommunicationId(string wholeMsg)
        {
            // Splits on '\n' and takes the first line starting with "to:" in any letter case, so a
            // compact "t:" header is not found.
            var to = wholeMsg.Split('\n').ToList().FirstOrDefault(m => m.ToLower().StartsWith("to:"));
            if (to != null && to.Contains("<sip:"))
            {
                // Takes the text after "<sip:" up to the first '@'. For example, "To:
                // <sip:4711@host>" gives "4711". If there is no '@', the whole remainder of the
                // line is returned, including any trailing '\r'.
                return to.Substring(to.IndexOf("<sip:") + 5).Split('@')[0];
            }
            Log.Error($"Cannot get CommunicationId. Either to-Field is empty or does not contain a sip-tag. toField={to}", Tag.UNICONNECT);
            return "n/a";

        }

        private void Call_Terminated(object sender, CallStateEventArgs e)
        {
            Sip.Instance.CheckThread();
            Log.Debug($"Call terminated: pjsipCallId={e.PjsipCallId};", Tag.UNICONNECT);

            // Removal happens before the event is raised, so handlers of CallCountChanged already
            // see the reduced count.
            RemoveCall(e.PjsipCallId);
            OnCallCountChanged(EventArgs.Empty);
        }

        private void Call_Established(object sender, CallStateEventArgs e)
        {
            Sip.Instance.CheckThread();
            Log.Debug($"Call established: pjsipCallId={e.PjsipCallId};", Tag.UNICONNECT);
            // Establishing a call does not change the table; the event is raised so listeners can
            // recount established calls.
            OnCallCountChanged(EventArgs.Empty);
        }

        public event AccountStateEventHandler AccountStateChanged;
        protected virtual void OnAccountStateChanged(AccountStateEventArgs e)
        {
            Log.Debug($"PjsipAccount: Raising event \"AccountStateChanged\": idUri=\"{IdUri}\"; isOnline={e.IsConnected};", Tag.UNICONNECT);
            // The null-conditional invoke makes raising the event a no-op when nobody has
            // subscribed.
            AccountStateChanged?.Invoke(this, e);
        }


        public event IncomingCallEventHandler IncomingCall;
        protected virtual void OnIncomingCall(IncomingCallEventArgs e)
        {
            Log.Debug($"PjsipAccount: Raising event \"IncomingCall\": idUri=\"{IdUri}\"; callId={e.PjsipCallId};", Tag.CTI);
            IncomingCall?.Invoke(this, e);
        }

        public event OutgoingCallEventHandler OutgoingCall;
        protected virtual void OnOutgoingCall(OutgoingCallEventArgs e)
        {
            Log.Debug($"PjsipAccount: Raising event \"OutgoingCall\": idUri=\"{IdUri}\"; callId={e.PjsipCallId};", Tag.CTI);
            OutgoingCall?.Invoke(this, e);
        }

        public event EventHandler CallCountChanged;
        protected virtual void OnCallCountChanged(EventArgs e)
        {
            // GetCallCount takes the table lock, so the logged number reflects any removal done
            // just before the event is raised.
            Log.Debug($"PjsipAccount: Raising event \"CallCountChanged\": newCallCount={GetCallCount()};", Tag.UNICONNECT);
            CallCountChanged?.Invoke(this, e);
        }

        public void Connect()
        {
            // nothing to connect by here. registration is already done with the account config
        }

        public void Disconnect()
        {
            Sip.Instance.CheckThread();
            // The order matters. Calls are cleaned up first, then unregistration is attempted only
            // if the account is connected and still valid, with errors swallowed. Disposal of the
            // internal account is deferred to another thread.
            Log.Info($"Disconnecting account: accountIdUri=\"{accountConfig.idUri}\";", Tag.UNICONNECT);
            CleanupAllCalls();

            try
            {
                if (IsConnected && internalSipAccount.isValid())
                {
                    // trigger logout
                    internalSipAccount.setRegistration(false);
                    Log.Info($"Successfully called setRegistration(false) sip account: idUri=\"{IdUri}\";", Tag.UNICONNECT);
                }
            }
            catch { }

            // The thread waits 500 ms before disposing, and any error there is logged on that
            // thread rather than reaching the caller. Its name is the runtime type name plus
            // "Disconnect_" plus the username, for example "PjsipAccountDisconnect_alice".
            Thread thread = new(() =>
            {
                try
                {
                    Sip.Instance.CheckThread();
                    Thread.Sleep(500);
                    internalSipAccount.Dispose();
                }
                catch (Exception e)
                {
                    Log.Error($"Error deleting Account: accountIdUri=\"{accountConfig.idUri}\";", Tag.UNICONNECT, e);
                }
            })
            { Name = this.GetType().Name + "Disconnect_" + Username };
            thread.Start();
        }

        public void UpdatePassword(string newPassword)
        {
            Sip.Instance.CheckThread();

            // Delegates to the internal account after the thread check; nothing about the
            // account's calls changes here.
            internalSipAccount.UpdatePassword(newPassword);
        }

        public ISipCall MakeCall(string phoneNumber, bool hasVideo)
        {
            // This log entry is written before the thread check, so it appears even when
            // CheckThread throws.
            Log.Info($"Starting outgoing call: account=\"{internalSipAccount.IdUri}; numberToCall=\"{phoneNumber}\";", Tag.CTI);
            Sip.Instance.CheckThread();

            PjsipCall call = null;

            string callUri = $"sip:{phoneNumber}@{Realm}{internalSipAccount.TransportSipString}";

            // The pjsua2 constructor argument true fills the parameters with the default call
            // settings.
            CallOpParam callParams = new(true);

#pragma warning disable CA1416
            // Add custom user agent header
            callParams.txOption.headers.Add(Sip.Instance.GetUserAgentHeader());
#pragma warning restore CA1416

            // MakeCall itself does not add the call to the table. The handlers attached next still
            // remove it by id on termination and raise CallCountChanged.
            call = new PjsipCall(this, callUri, callParams, hasVideo);

            call.Established += this.Call_Established;
            call.Terminated += this.Call_Terminated;

            return call;
        }

        public void ForwardCall(ISipCall call, string targetNumber)
        {
            // Delegates straight to the call, with no thread check or table lookup here.
            call.Forward(targetNumber);
        }

        internal void HoldAllCallsInternal(PjsipCall exceptCall = null)
        {
            lock (activeCalls)
            {
                Sip.Instance.CheckThread();

                foreach (PjsipCall call in activeCalls.Values)
                {
                    // exceptCall?.Id is a nullable int. When exceptCall is null, the comparison is
                    // true for every call, so every call that is not already on hold gets put on
                    // hold.
                    if (call.Id != exceptCall?.Id && !call.IsHold)
                    {
                        call.SetHold(true, true);
                    }
                }
            }
        }

        public void HoldAllCalls(ISipCall exceptCall = null)
        {
            // During a conference this is a no-op, so conference participants stay off hold.
            if (Sip.Instance.IsConferenceActive)
            {
                // do not hold in conference
                return;
            }

            try
            {
                // Passing a call that is not a PjsipCall makes the cast throw, and the exception
                // is logged here instead of reaching the caller.
                HoldAllCallsInternal((PjsipCall)exceptCall);
            }
            catch (Exception e)
            {
                Log.Error($"Error holding all calls", Tag.UNICONNECT, e);
            }
        }


        public void UnholdAllCalls()
        {
            // This is the inverse guard of HoldAllCalls: calls are resumed only while a conference
            // is active.
            if (!Sip.Instance.IsConferenceActive)
            {
                // we should have hold all calls before, so why
                // do a reinvite here when disabling the conference
                return;
            }

            lock (activeCalls)
            {
                Sip.Instance.CheckThread();

                foreach (PjsipCall call in activeCalls.Values)
                {
                    if (call.IsHold)
                    {
                        // Only calls currently on hold are resumed, so calls already off hold are
                        // left alone.
                        call.SetHold(false, false);
                    }
                }
            }
        }

        public void DialDtmf(string digit)
        {
            Sip.Instance.CheckThread();

            // Sends the digit to the first unheld call. Nothing happens when every call is on hold
            // or there are no calls.
            GetActiveCall()?.DialDtmf(digit);
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// disposedValue makes a second Dispose call a no-op. There is no finalizer here, so the
        /// call with disposing set to false only sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Log.Debug($"Disposing PjsipAccount.", Tag.DISPOSE);
                    Sip.Instance.CheckThread();

                    // make sure all call object are disposed
                    CleanupAllCalls();

                    // The internal account is disposed only after CleanupAllCalls has emptied the
                    // call table.
                    internalSipAccount.Dispose();
                }

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion

    }
}
