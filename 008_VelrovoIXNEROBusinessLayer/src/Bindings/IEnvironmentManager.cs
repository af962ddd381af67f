using System;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

/// <summary>
/// Tells the windows what the accounts and settings allow right now.
/// </summary>
public interface IEnvironmentManager
{
    event EventHandler ShuttingDown;
    bool CanMakeCall(string phoneNumber);
    bool CanMakeVideoCall(string phoneNumber);
    bool CanOpenChat(string jid);
    bool CanInviteScreenSharing(string jid);
}
