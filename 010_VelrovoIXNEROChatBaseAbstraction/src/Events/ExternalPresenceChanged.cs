/*
 * Declares a pub/sub event carrying ExternalPresenceEventArgs; all behavior comes from the base
 * class.
 */
using Velrovo.IXNERO.ChatBase.Abstractions.Events.Args;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events
{
    public class ExternalPresenceChanged : PubSubEvent<ExternalPresenceEventArgs>
    {

    }
}
