using System;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.UniConnect.Pjsip;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// Tells the windows what the identity's accounts and settings allow right now, and that the
/// business layer is shutting down.
/// </summary>
internal class EnvironmentManager : IEnvironmentManager
{
    private readonly Identity identity;

    public event EventHandler ShuttingDown;

    public EnvironmentManager(Identity identity)
    {
        this.identity = identity;
    }

    /// <summary>
    /// Tells the identity's windows that the business layer stops.
    /// </summary>
    internal void RaiseShuttingDown() => ShuttingDown?.Invoke(identity, EventArgs.Empty);

    /// <summary>
    /// A number can be called while the telephony account is connected.
    /// </summary>
    public bool CanMakeCall(string phoneNumber)
    {
        return !string.IsNullOrWhiteSpace(phoneNumber) && identity.IsLoggedIn && (identity.SipAccount?.Sip?.IsConnected ?? false);
    }

    /// <summary>
    /// Video needs the local engine and a camera.
    /// </summary>
    public bool CanMakeVideoCall(string phoneNumber)
    {
        return CanMakeCall(phoneNumber) && SIP.RuntimeMode == RuntimeMode.Local && SIP.HasCamera;
    }

    /// <summary>
    /// A chat opens with someone else while chat is allowed and connected.
    /// </summary>
    public bool CanOpenChat(string jid)
    {
        return !string.IsNullOrWhiteSpace(jid) && identity.UserSettings.IsChatEnabled && identity.IsXmppOnline
            && !string.Equals(jid, identity.JID, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A screen sharing invitation goes over chat to a meeting of the chosen service.
    /// </summary>
    public bool CanInviteScreenSharing(string jid)
    {
        return CanOpenChat(jid) && identity.ScreenSharingMode == ScreenSharingType.Zoom && identity.HasZoom;
    }
}
