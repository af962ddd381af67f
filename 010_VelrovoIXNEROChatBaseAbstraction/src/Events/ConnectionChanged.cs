/*
 * Declares a pub/sub event carrying ConnectionChangedEventArgs, adding nothing to its base class.
 */
using Velrovo.IXNERO.ChatBase.Abstractions.Events.Args;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events
{
    public class ConnectionChanged : PubSubEvent<ConnectionChangedEventArgs>
    {
    }
}
