using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Citrix.Proto;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Citrix
{
    /// <summary>
    /// Local proxy of an account that lives in the remote SIP stack. Its calls are created by the
    /// remote side's notifications (incoming) or by MakeCall (outgoing) and keep the remote ids.
    /// </summary>
    public class RemoteAccount : CitrixRemoteObject, ISipAccount
    {
        private readonly RemoteObjectManager<RemoteCall> calls = new RemoteObjectManager<RemoteCall>();

        public RemoteAccount(int objectId, string idUri, bool contactRewrite)
        {
            ObjectId = objectId;
            IdUri = idUri;
            AllowContactRewrite = contactRewrite;
        }

        public int Id => ObjectId;
        public string IdUri { get; }
        public bool AllowContactRewrite { get; }
        public bool IsConnected { get; private set; }

        public event AccountStateEventHandler AccountStateChanged;
        public event EventHandler CallCountChanged;
        public event IncomingCallEventHandler IncomingCall;
        public event OutgoingCallEventHandler OutgoingCall;

        #region Remote actions
        public void Connect() => SendAccountAction(new CitrixMessage { SetRegistrationAction = new SetRegistrationAction { AccountId = ObjectId, Register = true } });

        public void Disconnect()
        {
            CleanupAllCalls();
            SendAccountAction(new CitrixMessage { SetRegistrationAction = new SetRegistrationAction { AccountId = ObjectId, Register = false } });
        }

        public void UpdatePassword(string newPassword) =>
            SendAccountAction(new CitrixMessage { UpdateAccountPasswordAction = new UpdateAccountPasswordAction { AccountId = ObjectId, Password = newPassword } });

        private void SendAccountAction(CitrixMessage msg)
        {
            if (SendAction(msg, LogTag.Citrix))
            {
                Log.Info($"Successfully performed {msg.InnerCase} on remote account: id=\"{ObjectId}\";", tag: LogTag.Citrix);
            }
        }

        /// <summary>
        /// Creates the call on the remote side; nothing is dialled until the call's Dial.
        /// </summary>
        public ISipCall MakeCall(string phoneNumber, bool hasVideo)
        {
            CheckValid();
            var answer = CitrixChannel.SendMessage<ObjectIdResponse>(new CitrixMessage
            {
                MakeCallAction = new MakeCallAction { AccountId = ObjectId, PhoneNumber = phoneNumber, HasVideo = hasVideo }
            }, "MakeCall", 5000);

            if (!CitrixChannel.IsAckOk(answer?.Ack))
            {
                throw new InvalidOperationException($"Remote MakeCallAction failed: accountId=\"{ObjectId}\"; message=\"{answer?.Ack?.StatusMessage}\";");
            }

            var call = new RemoteCall(this, answer.ObjectId, phoneNumber, hasVideo);
            AddCall(call);
            OnOutgoingCall(new OutgoingCallEventArgs(call.Id, phoneNumber));
            return call;
        }

        public void ForwardCall(ISipCall call, string targetNumber) => call.Forward(targetNumber);

        public void DialDtmf(string digit) => GetActiveCall()?.DialDtmf(digit);
        #endregion

        #region Calls
        public List<ISipCall> GetCalls() => calls.Values.Cast<ISipCall>().ToList();

        public ISipCall GetActiveCall() => calls.Values.FirstOrDefault(c => !c.IsHold);

        public ISipCall GetCall(int callId) => calls.Find(c => c.Id == callId).FirstOrDefault();

        public int GetCallCount(bool establishedOnly = false) =>
            establishedOnly ? calls.Values.Count(c => c.IsEstablished) : calls.Count;

        public bool HasRingingCall() => calls.Values.Any(c => c.IsRinging);

        public ISipCall GetRingingCall() => calls.Values.FirstOrDefault(c => c.IsRinging);

        public bool HasVideoCall() => calls.Values.Any(c => c.IsVideoActive);

        /// <summary>
        /// As with local accounts, the account hears first of a call's end and establishment, so
        /// later handlers already see the new call count.
        /// </summary>
        private void AddCall(RemoteCall call)
        {
            call.Established += (s, e) => OnCallCountChanged(EventArgs.Empty);
            call.Terminated += (s, e) => RemoveCall(call);
            calls.Add(call);
            OnCallCountChanged(EventArgs.Empty);
        }

        internal void RemoveCall(RemoteCall call)
        {
            if (calls.Find(c => c == call).Count > 0)
            {
                calls.Remove(call);
                OnCallCountChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Hangs up what still rings or talks, then drops every call proxy.
        /// </summary>
        public void CleanupAllCalls()
        {
            foreach (var call in calls.Values)
            {
                try
                {
                    if (call.IsRinging || call.IsActive)
                    {
                        call.Hangup();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"Error hanging up remote call during cleanup: callId={call.Id};", tag: LogTag.Citrix, exception: ex);
                }
            }
            calls.Clear();
        }

        private RemoteCall Call(int callId) =>
            calls.Find(c => c.Id == callId).FirstOrDefault()
            ?? throw new InvalidOperationException($"Notification for unknown remote call: accountId={ObjectId}; callId={callId};");
        #endregion

        #region Notifications from the remote side
        internal void IncomingCallNotification(IncomingCallNotification n)
        {
            AddCall(new RemoteCall(this, n.CallId, n.CrownCallId, n.DisplayName, n.DisplayNumber));
            OnIncomingCall(new IncomingCallEventArgs(n.CallId, n.CrownCallId, n.DisplayName, n.DisplayNumber));
        }

        internal void EarlyCallNotification(EarlyCallNotification n) => Call(n.CallId).NotifyEarly(n.RouteName);

        internal void ConfirmedCallNotification(ConfirmedCallNotification n) => Call(n.CallId).NotifyConfirmed();

        internal void TerminatedCallNotification(TerminatedCallNotification n) =>
            Call(n.CallId).NotifyTerminated((CallTerminationReason)n.Reason);

        internal void CallMediaStateNotification(CallMediaStateNotification n) => Call(n.CallId).NotifyCallMediaState(n);

        internal void HoldStateChangedNotification(HoldStateChangedNotification n) => Call(n.CallId).NotifyCallHoldState(n);

        internal void MosUpdateNotification(MosUpdateAnswer n) => Call(n.CallId).NotifyMosUpdate(n);

        internal void AccountRegStateChanged(AccountRegStateChangedNotification n)
        {
            IsConnected = n.IsConnected;
            OnAccountStateChanged(new AccountStateEventArgs(n.IsConnected, n.StatusCode.ToString(), n.StatusCode));
        }
        #endregion

        #region Events
        protected virtual void OnAccountStateChanged(AccountStateEventArgs e)
        {
            Log.Debug($"RemoteAccount: Raising event \"AccountStateChanged\": idUri=\"{IdUri}\"; isOnline={e.IsConnected};", tag: LogTag.Citrix);
            AccountStateChanged?.Invoke(this, e);
        }

        protected virtual void OnIncomingCall(IncomingCallEventArgs e)
        {
            Log.Debug($"RemoteAccount: Raising event \"IncomingCall\": idUri=\"{IdUri}\"; callId={e.PjsipCallId};", tag: LogTag.Citrix);
            IncomingCall?.Invoke(this, e);
        }

        protected virtual void OnOutgoingCall(OutgoingCallEventArgs e)
        {
            Log.Debug($"RemoteAccount: Raising event \"OutgoingCall\": idUri=\"{IdUri}\"; callId={e.PjsipCallId};", tag: LogTag.Citrix);
            OutgoingCall?.Invoke(this, e);
        }

        protected virtual void OnCallCountChanged(EventArgs e)
        {
            CallCountChanged?.Invoke(this, e);
        }
        #endregion

        public void Dispose()
        {
            CleanupAllCalls();
        }
    }
}
