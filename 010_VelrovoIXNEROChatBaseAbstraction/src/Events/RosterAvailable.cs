/*
 * Declares RosterAvailable as a pub/sub event from the non-generic base, without a payload type.
 */
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events
{
    public class RosterAvailable : PubSubEvent
    {
    }
}
