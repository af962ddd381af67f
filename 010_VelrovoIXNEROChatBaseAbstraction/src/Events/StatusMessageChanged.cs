/*
 * Declares a pub/sub event carrying StatusMessageEventArgs; all behavior comes from the base
 * class.
 */
using Velrovo.IXNERO.ChatBase.Abstractions.Events.Args;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events
{
    public class StatusMessageChanged : PubSubEvent<StatusMessageEventArgs>
    {

    }
}
