/*
 * Declares a pub/sub event whose payload is a plain int rather than an argument class.
 */
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events
{
    public class UnreadMessageSet : PubSubEvent<int>
    {

    }
}
