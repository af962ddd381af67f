using System;
using System.Collections.Generic;
using Velrovo.Platform.Toolbox;

namespace Velrovo.UniConnect.Pjsip.Cti
{
    /// <summary>
    /// Expected by CtiCall to interact with call logic.
    /// </summary>
    public interface ICtiManager
    {
        /// <summary>
        /// Initiates a new outgoing call.
        /// </summary>
        /// <remarks>
        /// May fail, so the returned call is not the established one, yet. To track progress and async results, listen to
        /// events like <see cref="ActiveCallsChanged"/> for example.
        /// </remarks>
        /// <param name="phoneNumber">The phone number to dial.</param>
        /// <returns>The uniqe ID of the call.</returns>
        string InitiateCall(string phoneNumber);

        /// <summary>
        /// Terminates an active call.
        /// </summary>
        /// <param name="callId">Unique ID of the (active) call. </param>
        void TerminateCall(string callId);

        /// <summary>
        /// Answers an incoming call.
        /// </summary>
        /// <param name="callId">The unique ID of the inbound call.</param>
        void AnswerCall(string callId);

        /// <summary>
        /// Forwards an active call to a specific recipient.
        /// </summary>
        /// <param name="callId">The unique ID of the active call.</param>
        /// <param name="targetNumber">The phone number to transfer to.</param>
        /// <param name="forwardCallee">
        /// True to call <paramref name="targetNumber"/> and transfer if the call is <em>established</em>.
        /// False to transfer without calling (blind transfer).
        /// </param>
        void ForwardCall(string callId, string targetNumber, bool forwardCallee);

        /// <summary>
        /// Merges two running conversations.
        /// </summary>
        /// <param name="aCallId">The uniqe ID of the first running call.</param>
        /// <param name="bCallId">The uniqe ID of the second running call.</param>
        /// <param name="aForwardCallee">
        /// True if the call to the first participant can be forwarded.
        /// False to use blind transfer instead.
        /// </param>
        /// <param name="bForwardCallee">
        /// True if the call to the second participant can be forwarded.
        /// False to use blind transfer instead.
        /// </param>
        void MergeCalls(string aCallId, string bCallId, bool aForwardCallee, bool bForwardCallee);

        /// <summary>
        /// Gets a list of calls that were not terminated, yet.
        /// </summary>
        /// <returns>All calls that are in dialing, ringing, early-media or established state.</returns>
        IEnumerable<CtiCallData> GetOpenCalls();

        /// <summary>
        /// Event fired when a state-change of any call occurred.
        /// </summary>
        event EventHandler<ItemEventArgs<List<CtiCallData>>> ActiveCallsChanged;
    }
}
