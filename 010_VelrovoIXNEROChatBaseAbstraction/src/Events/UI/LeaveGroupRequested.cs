/*
 * Declares a UI pub/sub event whose payload type is LeaveGroupRequestedArgs; it adds no members.
 */
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI
{
    public class LeaveGroupRequested : PubSubEvent<LeaveGroupRequestedArgs>
    {
    }
}
