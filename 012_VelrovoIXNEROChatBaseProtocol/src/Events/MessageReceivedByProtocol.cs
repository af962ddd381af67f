using Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Protocol.Events;

/// <summary>
/// The event published when a new message has been received.
/// </summary>
public class MessageReceivedByProtocol : PubSubEvent<MessageReceivedByProtocolEventArgs>;
