using Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Protocol.Events;

/// <summary>
/// The event which is published by IProtocol when an external client has received an FV invitation from the server. 
/// </summary>
public class AldeBexInvitationByProtocol : PubSubEvent<ChatSessionInvitationEventArgs>;
