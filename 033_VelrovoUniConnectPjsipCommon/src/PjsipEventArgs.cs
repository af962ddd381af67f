using System;

namespace Velrovo.UniConnect.Pjsip.Common;

/// <summary>
/// Tells whether the engine is connected (e.g. the remote SIP stack is reachable).
/// </summary>
public class SipConnectionStateEventArgs(bool isConnected) : EventArgs
{
    public bool IsConnected { get; } = isConnected;
}

/// <summary>
/// Registration state of an account: connected flag, the SIP status code and the stack's status.
/// </summary>
public class AccountStateEventArgs(bool isConnected, string statusCode, int status) : EventArgs
{
    public bool IsConnected { get; } = isConnected;
    public string StatusCode { get; } = statusCode;
    public int Status { get; } = status;
}

/// <summary>
/// State change of one call, with the other party's name and number.
/// </summary>
public class CallStateEventArgs(ISipAccount account, int pjsipCallId, CallState callState, string displayName, string displayNumber) : EventArgs
{
    public ISipAccount Account { get; } = account;
    public int PjsipCallId { get; } = pjsipCallId;
    public CallState CallState { get; } = callState;
    public string DisplayName { get; } = displayName;
    public string DisplayNumber { get; } = displayNumber;
}

/// <summary>
/// A new incoming call: the engine's call id, the server's call id and the caller.
/// </summary>
public class IncomingCallEventArgs(int pjsipCallId, string crownCallId, string displayName, string displayNumber) : EventArgs
{
    public int PjsipCallId { get; } = pjsipCallId;
    public string CrownCallId { get; } = crownCallId;
    public string DisplayName { get; } = displayName;
    public string DisplayNumber { get; } = displayNumber;
}

/// <summary>
/// A new outgoing call and the number it dials.
/// </summary>
public class OutgoingCallEventArgs(int pjsipCallId, string displayNumber) : EventArgs
{
    public int PjsipCallId { get; } = pjsipCallId;
    public string DisplayNumber { get; } = displayNumber;
}

/// <summary>
/// Window handle and size of an incoming video stream.
/// </summary>
public class VideoInfoEventArgs(nint hwnd, uint width, uint height) : EventArgs
{
    public nint Hwnd { get; } = hwnd;
    public uint Width { get; } = width;
    public uint Height { get; } = height;

    public override string ToString() => $"{Hwnd}:{Width}x{Height}";
}
