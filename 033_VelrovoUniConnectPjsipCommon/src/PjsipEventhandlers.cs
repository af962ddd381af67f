namespace Velrovo.UniConnect.Pjsip.Common;

public delegate void AccountStateEventHandler(object sender, AccountStateEventArgs e);

public delegate void CallStateEventHandler(object sender, CallStateEventArgs e);

/// <summary>
/// Includes result states such as NotFound and BusyHere, not only states of the call's lifecycle.
/// </summary>
public enum CallState
{
    Unknown,
    Calling,
    Incoming,
    Early,
    Connecting,
    Confirmed,
    Disconnected,
    NotFound,
    BusyHere
}

public delegate void IncomingCallEventHandler(object sender, IncomingCallEventArgs e);

public delegate void OutgoingCallEventHandler(object sender, OutgoingCallEventArgs e);
