using System.Collections.Generic;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI
{
    /// <summary>
    /// What caused a chat window to open: the user himself or something in the system.
    /// </summary>
    public enum TriggerSource
    {
        SelfInvokedAction,
        InSystem
    }

    public record SendNewMessageEventArgs(string MessageContent, string ChatId, IEnumerable<string> PartnerIds, string ChatName);

    public class SetChatStateRequested : PubSubEvent<SetChatStateRequestedArgs>
    {
    }

    public record SetChatStateRequestedArgs(IEnumerable<string> To, ChatState State);

    public class UpdateChatOverviewWindowRequested : PubSubEvent<UpdateChatOverviewWindowRequestedArgs>
    {
    }

    public record UpdateChatOverviewWindowRequestedArgs;

    public class UpdateUnreadMessageCountOnOverviewEntry : PubSubEvent<UpdateUnreadMessageCountOnOverviewEntryArgs>
    {
    }

    public record UpdateUnreadMessageCountOnOverviewEntryArgs(string ChatId, int UnreadMessageCount);
}
