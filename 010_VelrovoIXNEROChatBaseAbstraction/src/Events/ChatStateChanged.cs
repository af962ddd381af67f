/*
 * Declares a pub/sub event whose payload is ChatStateChangedEventArgs; it adds no members.
 */
using Velrovo.IXNERO.ChatBase.Abstractions.Events.Args;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events
{
    public class ChatStateChanged : PubSubEvent<ChatStateChangedEventArgs>
    {

    }
}
