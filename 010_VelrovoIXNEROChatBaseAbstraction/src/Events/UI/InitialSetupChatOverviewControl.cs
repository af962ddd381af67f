/*
 * Declares InitialSetupChatOverviewControl as a UI pub/sub event from the non-generic base,
 * without payload.
 */
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI
{ 
    public class InitialSetupChatOverviewControl : PubSubEvent
    {
    }
}
