/*
 * Connects the application's call handling to a Sennheiser headset through a SennheiserConnection.
 * Each public call method gives an application call ID a small integer native ID and keeps the
 * pairing in two maps guarded by one lock. It then sends request messages tagged with the
 * softphone ID and that native ID. Messages arriving on the connection are matched back through
 * the native-to-call map and raised as answer, reject or terminate events. A call must be added
 * before it can be accepted or terminated. The subscription made in the constructor lasts until
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Headset.Sennheiser.Messages;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.Headset.Sennheiser
{
    internal class SennheiserHeadset : IHeadset, IDisposable
    {
        public event System.EventHandler<CallEventArgs> AnswerCallButtonPressed;

        public event System.EventHandler<CallEventArgs> RejectCallButtonPressed;

        public event System.EventHandler<CallEventArgs> TerminateCallButtonPressed;

        /// <summary>
        /// Requests go out through this connection and its MessageReceived feeds the handlers;
        /// messages for native IDs not in the map raise nothing.
        /// </summary>
        private readonly SennheiserConnection connection;

        /// <summary>
        /// Sent as SFID in every request this class builds.
        /// </summary>
        private readonly int softphoneId;

        private readonly object thisLock = new object();

        /// <summary>
        /// Paired with nativeCallIdToCallIdMap: both are changed together under thisLock so a call
        /// can be found from either side; keys are compared by the call ID object's Equals and
        /// GetHashCode.
        /// </summary>
        private readonly Dictionary<object /* callId */, int /* nativeCallId */> callIdToNativeCallIdMap = new Dictionary<object, int>();

        private readonly Dictionary<int /* nativeCallId */, object /* callId */> nativeCallIdToCallIdMap = new Dictionary<int, object>();

        /// <summary>
        /// Incremented for every added call and never reset or decremented, so native IDs of ended
        /// calls are not handed out again.
        /// </summary>
        private int nextNativeCallId = 1;

        /// <summary>
        /// Read only by AcceptIncomingCall and AddIncomingCall; outgoing calls, muting and
        /// termination still reach the headset while it is set.
        /// </summary>
        private bool suspended;

        private bool disposedValue;

        public SennheiserHeadset(SennheiserConnection connection, int softphoneId, string name, string path)
        {
            this.connection = connection;
            this.softphoneId = softphoneId;

            Name = name;
            Path = path;

            connection.MessageReceived += Connection_MessageReceived;
        }

        /// <summary>
        /// Handles three message types; any other message from the connection is ignored.
        /// </summary>
        private void Connection_MessageReceived(object sender, Platform.Toolbox.ItemEventArgs<Messages.SennheiserMessage> e)
        {
            if (e.Item is EvtCallEnded evtCallEnded)
            {
                HandleEvtCallEnded(evtCallEnded);
            }
            else if (e.Item is EvtInCallAccepted evtInCallAccepted)
            {
                HandleEvtInCallAccepted(evtInCallAccepted);
            }
            else if (e.Item is EvtInCallRejected evtInCallRejected)
            {
               HandleEvtInCallRejected(evtInCallRejected);
            }
        }

        /// <summary>
        /// Both map entries are removed before the event is raised, so a later TerminateCall for
        /// that ID finds nothing and sends no second end request. The event is raised outside the
        /// lock, so handlers do not run while holding thisLock.
        /// </summary>
        private void HandleEvtCallEnded(Messages.EvtCallEnded message)
        {
            object callId;
            lock (thisLock)
            {
                int nativeCallId = message.CallID;
                nativeCallIdToCallIdMap.TryGetValue(nativeCallId, out callId);
                // TryGetValue leaves callId null for an unknown native ID, which covers calls
                // never added here or already removed.
                if (callId != null)
                {
                    nativeCallIdToCallIdMap.Remove(nativeCallId);
                    callIdToNativeCallIdMap.Remove(callId);
                }
            }
            if (callId != null)
            {
                OnTerminateCallButtonPressed(new CallEventArgs(callId));
            }
        }

        /// <summary>
        /// Looks up only: the mapping stays, so the call can still be ended or terminated by its ID
        /// later.
        /// </summary>
        private void HandleEvtInCallAccepted(Messages.EvtInCallAccepted message)
        {
            object callId;
            lock (thisLock)
            {
                var nativeCallId = message.CallID;
                nativeCallIdToCallIdMap.TryGetValue(nativeCallId, out callId);
            }
            if (callId != null)
            {
                OnAnswerCallButtonPressed(new CallEventArgs(callId));
            }
        }

        /// <summary>
        /// Looks up only; the mapping remains until an end event, TerminateCall or
        /// TerminateAllCalls removes it.
        /// </summary>
        private void HandleEvtInCallRejected(Messages.EvtInCallRejected message)
        {
            object callId;
            lock (thisLock)
            {
                var nativeCallId = message.CallID;
                nativeCallIdToCallIdMap.TryGetValue(nativeCallId, out callId);
            }
            if (callId != null)
            {
                OnRejectCallButtonPressed(new CallEventArgs(callId));
            }
        }
        
        public string Name { get; private set; }

        public string Path { get; private set; }

        /// <summary>
        /// Needs the call ID to have been registered by AddIncomingCall; otherwise only an error is
        /// logged. The send happens inside the lock, so TerminateCall cannot remove the native ID
        /// between the lookup and the request.
        /// </summary>
        public void AcceptIncomingCall(object callId)
        {
            if (suspended)
            {
                return;
            }

            try
            {
                lock (thisLock)
                {
                    if (callIdToNativeCallIdMap.TryGetValue(callId, out int nativeCallId))
                    {
                        connection.SendRequestAsync(new ReqInCallAccepted
                        {
                            SFID = softphoneId,
                            CallID = nativeCallId
                        });
                    }
                    else
                    {
                        Log.Error("Failed to accept incoming call because call ID was not found. Call AddIncomingCall first.", tag: Tag.HS);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error($"Failed to accept incoming call on Sennheiser headset: callId={callId}", tag: Tag.HS, exception: e);
            }
        }

        /// <summary>
        /// Registers the call under a fresh native ID, then asks the headset to signal an incoming
        /// call. A null callId makes the dictionary throw, which is caught and logged.
        /// </summary>
        public void AddIncomingCall(object callId)
        {
            if (suspended)
            {
                return;
            }

            try
            {
                int nativeCallId = AddNewCall(callId);

                connection.SendRequestAsync(new ReqIncomingCall
                {
                    SFID = softphoneId,
                    CallID = nativeCallId
                });
            }
            catch (Exception e)
            {
                Log.Error($"Failed to add incoming call on Sennheiser headset: callId={callId}", tag: Tag.HS, exception: e);
            }
        }

        /// <summary>
        /// Not gated by suspended. When the headset acknowledges ReqOutgoingCall with success, the
        /// callback sends ReqOutCallAccepted for the same native ID; a failed acknowledgement
        /// leaves the call registered but never marked accepted.
        /// </summary>
        public void AddOutgoingCall(object callId)
        {
            int nativeCallId;

            try
            {
                nativeCallId = AddNewCall(callId);
                connection.SendRequestAsync(new ReqOutgoingCall { SFID = softphoneId, CallID = nativeCallId }, (bool success, SennheiserAckMessage response) =>
                {
                    if (success)
                    {
                        SendReqOutCallAccepted(nativeCallId);
                    }
                });
            }
            catch (Exception e)
            {
                Log.Error($"Failed to add outgoing call on Sennheiser headset: callId={callId}", tag: Tag.HS, exception: e);
            }
        }

        /// <summary>
        /// Example: with nextNativeCallId at 3, call "A" gets 3 and the counter becomes 4. Adding
        /// the same call ID again overwrites its forward entry with the new native ID, while the
        /// old native ID still maps back to it.
        /// </summary>
        private int AddNewCall(object callId)
        {
            int nativeCallId;
            lock (thisLock)
            {
                nativeCallId = nextNativeCallId++;
                nativeCallIdToCallIdMap[nativeCallId] = callId;
                callIdToNativeCallIdMap[callId] = nativeCallId;
            }
            return nativeCallId;
        }

        private void SendReqOutCallAccepted(int nativeCallId)
        {
            connection.SendRequestAsync(new ReqOutCallAccepted
            {
                SFID = softphoneId,
                CallID = nativeCallId
            });
        }

        /// <summary>
        /// Mute and unmute carry only the softphone ID, no call ID, and are sent whether or not any
        /// call is registered or suspended is set.
        /// </summary>
        public void SetMicrophoneMuted(bool mute)
        {
            try
            {
                if (mute)
                {
                    connection.SendRequestAsync(new ReqMuteHeadset
                    {
                        SFID = softphoneId
                    });
                }
                else
                {
                    connection.SendRequestAsync(new ReqUnmuteHeadset
                    {
                        SFID = softphoneId
                    });
                }
            }
            catch (Exception e)
            {
                Log.Error($"Failed to set microphone muted on Sennheiser headset: mute={mute}", tag: Tag.HS, exception: e);
            }
        }

        /// <summary>
        /// Sends an end request for every registered call, then clears both maps without raising
        /// TerminateCallButtonPressed. Resume callbacks that take the lock after the clear see
        /// empty maps and send nothing.
        /// </summary>
        public void TerminateAllCalls()
        {
            Log.Debug("Terminating all calls on Sennheiser headset.", tag: Tag.DEBUG);

            lock (thisLock)
            {
                foreach (var nativeCallId in callIdToNativeCallIdMap.Values)
                {
                    SendReqCallEnded(nativeCallId);
                }

                nativeCallIdToCallIdMap.Clear();
                callIdToNativeCallIdMap.Clear();
            }
        }

        /// <summary>
        /// An unknown call ID does nothing. The call is removed from both maps under the same lock
        /// as the send, so a resume callback that takes the lock after this method releases it no
        /// longer sees the ended call.
        /// </summary>
        public void TerminateCall(object callId)
        {
            try
            {
                lock (thisLock)
                {
                    if (callIdToNativeCallIdMap.TryGetValue(callId, out var nativeCallId))
                    {
                        SendReqCallEnded(nativeCallId);

                        nativeCallIdToCallIdMap.Remove(nativeCallId);
                        callIdToNativeCallIdMap.Remove(callId);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error($"Failed to terminate call on Sennheiser headset: callId={callId}", tag: Tag.HS, exception: e);
            }
        }

        /// <summary>
        /// Once the end request is acknowledged, successful or not, the callback resumes whichever
        /// native ID the forward map enumerates first, if any remain. Example: with calls 1 and 2
        /// registered and 1 already removed, ending 1 leads to ReqHeldCallResumed for 2.
        /// </summary>
        private void SendReqCallEnded(int nativeCallId)
        {
            connection.SendRequestAsync(new Messages.ReqCallEnded { SFID = softphoneId, CallID = nativeCallId }, (bool success, SennheiserAckMessage response) =>
            {
                lock (thisLock)
                {
                    if (callIdToNativeCallIdMap.Count > 0)
                    {
                        int firstNativeCallId = callIdToNativeCallIdMap.Values.First();

                        connection.SendRequestAsync(new Messages.ReqHeldCallResumed { SFID = softphoneId, CallID = firstNativeCallId });
                    }
                }
            });
        }

        /// <summary>
        /// Only changes the flag; calls already registered keep their mappings.
        /// </summary>
        public void Suspend(bool suspend)
        {
            suspended = suspend;
        }

        /// <summary>
        /// Raises the <see cref="AnswerCallButtonPressed"/> event.
        /// </summary>
        /// <param name="e">Arguments passed to subscribers.</param>
        protected virtual void OnAnswerCallButtonPressed(CallEventArgs e)
        {
            Log.Debug("Raising event \"AnswerCallButtonPressed\".", tag: Tag.HS);

            AnswerCallButtonPressed?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="RejectCallButtonPressed"/> event.
        /// </summary>
        /// <param name="e">Arguments passed to subscribers.</param>
        protected virtual void OnRejectCallButtonPressed(CallEventArgs e)
        {
            Log.Debug("Raising event \"RejectCallButtonPressed\".", tag: Tag.HS);

            RejectCallButtonPressed?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="TerminateCallButtonPressed"/> event.
        /// </summary>
        /// <param name="e">Arguments passed to subscribers.</param>
        protected virtual void OnTerminateCallButtonPressed(CallEventArgs e)
        {
            Log.Debug("Raising event \"TerminateCallButtonPressed\".", tag: Tag.HS);

            TerminateCallButtonPressed?.Invoke(this, e);
        }

        /// <summary>
        /// Only detaches from the connection: the connection is not disposed here and registered
        /// calls keep their map entries. disposedValue makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Log.Debug("Disposing SenheiserHeadset.", tag: Tag.APPCORE);

                    connection.MessageReceived -= Connection_MessageReceived;
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// After this returns, connection messages no longer reach this instance, so no button
        /// events are raised.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
