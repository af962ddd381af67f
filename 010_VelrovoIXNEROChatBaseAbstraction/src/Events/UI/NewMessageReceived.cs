/*
 * Declares a UI pub/sub event carrying NewMessageReceivedEventArgs; its explicit constructor has
 * an empty body.
 */
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI
{
    public class NewMessageReceived : PubSubEvent<NewMessageReceivedEventArgs>
    {
        public NewMessageReceived()
        {

        }
    }
}
