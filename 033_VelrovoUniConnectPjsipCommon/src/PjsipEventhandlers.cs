namespace Velrovo.UniConnect.Pjsip.Common;

public delegate void AccountStateEventHandler(object sender, AccountStateEventArgs e);

public delegate void CallStateEventHandler(object sender, CallStateEventArgs e);

/// <summary>
/// Includes result states such as NotFound and BusyHere, not only states of the call's lifecycle.
/// </summary>
public enum CallState
{
    // Unknown..Disconnected keep the values of the SIP stack's invite states (pjsip_inv_state).
    Unknown,
    Calling,
    Incoming,
    Early,
    Connecting,
    Confirmed,
    Disconnected,
    NotFound,
    BusyHere,
    // Names the CTI and remote engines use for the same states.
    UnknownState = Unknown,
    Dialing = Calling,
    Established = Confirmed,
    Terminated = Disconnected,
    Busy = BusyHere,
    Ringing,
    EarlyMedia,
    OutgoingInit,
    CONTACT_UPDATED
}

public delegate void IncomingCallEventHandler(object sender, IncomingCallEventArgs e);

public delegate void OutgoingCallEventHandler(object sender, OutgoingCallEventArgs e);
