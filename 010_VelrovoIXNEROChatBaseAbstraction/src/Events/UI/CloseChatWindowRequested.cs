/*
 * Declares a UI pub/sub event and its payload class. The payload's constructor stores the window
 * id in an Id property that stays settable afterwards.
 */
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI
{
    public class CloseChatWindowRequested : PubSubEvent<CloseChatWindowRequestedArgs>
    {
    }

    public class CloseChatWindowRequestedArgs
    {
        public CloseChatWindowRequestedArgs(string id)
        {
            this.Id = id;
        }

        public string Id { get; set; }
    }
}
