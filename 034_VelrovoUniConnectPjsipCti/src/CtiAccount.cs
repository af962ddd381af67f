using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Cti
{
    /// <summary>
    /// The account of the CTI engine: its calls mirror the open calls the call manager reports, and
    /// actions on them go back to the call manager.
    /// </summary>
    public class CtiAccount : ISipAccount
    {
        readonly object thisLock = new object();
        readonly ICtiManager callManager;
        // Keyed by the call manager's call id.
        readonly Dictionary<string, CtiCall> calls = new Dictionary<string, CtiCall>();
        int nextCallId;

        public CtiAccount(ICtiManager callManager)
        {
            this.callManager = callManager;
            callManager.ActiveCallsChanged += CallManager_ActiveCallsChanged;
        }

        public int Id => 0;
        public string IdUri => "cti";
        /// <summary>
        /// Always true: the call manager, not a registration, carries the calls.
        /// </summary>
        public bool IsConnected => true;

        public event AccountStateEventHandler AccountStateChanged;
        public event EventHandler CallCountChanged;
        public event IncomingCallEventHandler IncomingCall;
        public event OutgoingCallEventHandler OutgoingCall;

        /// <summary>
        /// New calls are announced after their first snapshot is stored; calls missing from the list or
        /// reported as terminated end.
        /// </summary>
        private void CallManager_ActiveCallsChanged(object sender, ItemEventArgs<List<CtiCallData>> e)
        {
            var updates = new List<Action>();
            var announce = new List<Action>();
            bool countChanged = false;
            lock (thisLock)
            {
                foreach (var data in e.Item)
                {
                    if (!calls.TryGetValue(data.Id, out CtiCall call))
                    {
                        if (data.CallState == CallState.Terminated)
                        {
                            continue;
                        }
                        call = new CtiCall(this, callManager, nextCallId++);
                        calls[data.Id] = call;
                        countChanged = true;
                        announce.Add(data.IsOutgoing
                            ? () => OutgoingCall?.Invoke(this, new OutgoingCallEventArgs(call.Id, data.DialedNumber))
                            : () => IncomingCall?.Invoke(this, new IncomingCallEventArgs(call.Id, data.Id, data.DisplayName, data.DialedNumber)));
                    }
                    updates.Add(() => call.UpdateCallData(data));
                }

                foreach (var ended in calls.Where(c => !e.Item.Any(d => d.Id == c.Key && d.CallState != CallState.Terminated)).ToList())
                {
                    calls.Remove(ended.Key);
                    countChanged = true;
                    announce.Add(ended.Value.NotifyTermination);
                }
            }

            foreach (var action in updates.Concat(announce))
            {
                action();
            }
            if (countChanged)
            {
                CallCountChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }

        public void UpdatePassword(string newPassword)
        {
        }

        public void CleanupAllCalls()
        {
            List<CtiCall> ended;
            lock (thisLock)
            {
                ended = calls.Values.ToList();
                calls.Clear();
            }
            ended.ForEach(c => c.Dispose());
        }

        /// <summary>
        /// The call manager places the call; its state arrives through ActiveCallsChanged.
        /// </summary>
        public ISipCall MakeCall(string phoneNumber, bool hasVideo)
        {
            Log.Info($"Initiating cti call: number=\"{phoneNumber}\";", null, Tag.CTI);
            string callId = callManager.InitiateCall(phoneNumber);
            lock (thisLock)
            {
                if (calls.TryGetValue(callId, out CtiCall known))
                {
                    return known;
                }
                var call = new CtiCall(this, callManager, nextCallId++);
                call.UpdateCallData(new CtiCallData { Id = callId, DialedNumber = phoneNumber, CallState = CallState.Dialing, IsOutgoing = true });
                calls[callId] = call;
                return call;
            }
        }

        public void ForwardCall(ISipCall call, string targetNumber)
        {
            call.Forward(targetNumber);
        }

        public void DialDtmf(string digit)
        {
            GetActiveCall()?.DialDtmf(digit);
        }

        public List<ISipCall> GetCalls()
        {
            lock (thisLock)
            {
                return calls.Values.Cast<ISipCall>().ToList();
            }
        }

        public ISipCall GetActiveCall()
        {
            lock (thisLock)
            {
                return calls.Values.FirstOrDefault(c => c.IsEstablished);
            }
        }

        public ISipCall GetCall(int callId)
        {
            lock (thisLock)
            {
                return calls.Values.FirstOrDefault(c => c.Id == callId);
            }
        }

        public int GetCallCount(bool establishedOnly = false)
        {
            lock (thisLock)
            {
                return establishedOnly ? calls.Values.Count(c => c.IsEstablished) : calls.Count;
            }
        }

        public bool HasRingingCall() => GetRingingCall() != null;

        public ISipCall GetRingingCall()
        {
            lock (thisLock)
            {
                return calls.Values.FirstOrDefault(c => c.IsRinging);
            }
        }

        public bool HasVideoCall() => false;

        public void Dispose()
        {
            callManager.ActiveCallsChanged -= CallManager_ActiveCallsChanged;
            CleanupAllCalls();
        }
    }
}
