using Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Protocol.Events;

/// <summary>
/// The event published when ChatStateChanged event by protocol has been published.
/// </summary>
public class ChatStateChangedByProtocol : PubSubEvent<ChatStateChangedByProtocolEventArgs>;
