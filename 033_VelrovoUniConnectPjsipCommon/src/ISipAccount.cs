/*
 * Defines a disposable SIP account with connection control, password update and call management,
 * raising events for state changes, call count changes and incoming and outgoing calls.
 */
using System;
using System.Collections.Generic;

namespace Velrovo.UniConnect.Pjsip.Common;

public interface ISipAccount : IDisposable
{
    int Id { get; }
    string IdUri { get; }
    bool IsConnected { get; }

    event AccountStateEventHandler AccountStateChanged;
    event EventHandler CallCountChanged;
    event IncomingCallEventHandler IncomingCall;
    event OutgoingCallEventHandler OutgoingCall;

    void Connect();
    void Disconnect();
    void UpdatePassword(string newPassword);

    void CleanupAllCalls();
    ISipCall MakeCall(string phoneNumber, bool hasVideo);
    void ForwardCall(ISipCall call, string targetNumber);
    /// <summary>
    /// Unlike ISipCall.DialDtmf, this takes no call argument.
    /// </summary>
    void DialDtmf(string digit);
    List<ISipCall> GetCalls();
    ISipCall GetActiveCall();
    ISipCall GetCall(int callId);
    /// <summary>
    /// The default false is compiled into callers, so changing it needs them rebuilt.
    /// </summary>
    int GetCallCount(bool establishedOnly = false);
    bool HasRingingCall();
    ISipCall GetRingingCall();
    bool HasVideoCall();
}
