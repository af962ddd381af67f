/*
 * Declares a UI pub/sub event and its payload class. The payload's constructor sets the Id and
 * TriggerSource properties, and because both are get-only, neither can change after construction.
 */
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI
{
    public class OpenChatWindowRequested : PubSubEvent<OpenChatWindowRequestedArgs>
    {
    }

    public class OpenChatWindowRequestedArgs
    {
        public OpenChatWindowRequestedArgs(string id, TriggerSource triggerSource, bool isMinimized = false)
        {
            this.Id = id;
            this.TriggerSource = triggerSource;
        }

        public string Id { get; }

        public TriggerSource TriggerSource { get; }
    }
}
