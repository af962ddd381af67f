/*
 * Declares the PresenceChanged pub/sub event, whose payload type is ContactPresenceEventArgs.
 */
using Velrovo.IXNERO.ChatBase.Abstractions.Events.Args;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events
{
    public class PresenceChanged : PubSubEvent<ContactPresenceEventArgs>
    {

    }
}
