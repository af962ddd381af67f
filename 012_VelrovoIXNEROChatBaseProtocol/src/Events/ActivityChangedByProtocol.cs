using Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Protocol.Events;

/// <summary>
/// The event which is published by IProtocol when ActivityChanged event is received from the server. 
/// </summary>
public class ActivityChangedByProtocol :PubSubEvent<ActivityChangedByProtocolEventArgs>;
