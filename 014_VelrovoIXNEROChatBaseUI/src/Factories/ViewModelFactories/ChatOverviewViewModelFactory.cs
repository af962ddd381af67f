/*
 * Builds the chat overview list. For each chat summary from the chat service, it creates an entry
 * data context with a display name, unread count, last entry and avatar view models. Group chats
 * get a name with a member count, their partners as the last-entry text, and up to four partner
 * avatars. One-on-one chats take their name from the external user info and show a single avatar.
 */
using System.Linq;

using Velrovo.IXNERO.ChatBase.Abstractions;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Factories;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.ChatBase.UI.Screens.Controls;
using Velrovo.IXNERO.Events;


namespace Velrovo.IXNERO.ChatBase.UI.Factories.ViewModelFactories;

public class ChatOverviewViewModelFactory(
    IChatService chatService,
    IExternalDelegates externalDelegates,
    IEventAggregator eventAggregator,
    IPartnerAvatarStatusViewModelFactory partnerAvatarFactory)
    : IChatOverviewViewModelFactory
{
    private readonly IChatService _chatService = chatService ?? throw new ArgumentNullException(nameof(chatService));
    private readonly IExternalDelegates _externalDelegates = externalDelegates ?? throw new ArgumentNullException(nameof(externalDelegates));
    private readonly IEventAggregator _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
    private readonly IPartnerAvatarStatusViewModelFactory _partnerAvatarFactory = partnerAvatarFactory ?? throw new ArgumentNullException(nameof(partnerAvatarFactory));

    public IChatOverviewViewModel CreateOverviewViewModel()
    {
        return new ChatOverviewViewModel(CreateOverviewEntriesDataContext());
    }

    /// <summary>
    /// Select is deferred, so the mapping and its service calls run each time the result is
    /// enumerated, not when this method returns.
    /// </summary>
    public IEnumerable<IChatOverviewEntryDataContext> CreateOverviewEntriesDataContext()
    {
        var data = _chatService.GetChatOverviews();
        var entries = data.Select(MapToChatOverviewEntryDataContext);
        return entries;
    }

    private IChatOverviewEntryDataContext MapToChatOverviewEntryDataContext(UI.Abstractions.Models.ChatOverviewData entity)
    {
        var displayName = entity.DisplayName;
        if (entity.IsGroupChat)
        {
            // The count includes the local user unless the group was left. For example, 3 partners
            // in an active group give 4, so the name shows "(4 Members)". A left group with 1
            // partner gives 1 and the singular label.
            var cnt = entity.Partners.Count();
            cnt += entity.IsLeftGroup ? 0 : 1;

            displayName = displayName ?? UI.Properties.Resources.DefaultGroupName;
            displayName = $"{displayName} ({cnt} {(cnt == 1 ? UI.Properties.Resources.Member : UI.Properties.Resources.Members)})";
            var lastEntry = ChatHelperMethods.CreatePartnersTitle(_externalDelegates, entity.Partners, false);
            // This overwrites LastEntry on the service's data object, so for groups the partner
            // title replaces whatever last entry the data held.
            entity.LastEntry = lastEntry;
        }
        else
        {
            // For one-on-one chats the ChatId itself is used as the user id for the lookup, and
            // entity.DisplayName is ignored.
            displayName = _externalDelegates.GetChatUserInfo(entity.ChatId).DisplayName;
        }

        var dataContext = new ChatOverviewEntryDataContext(entity.ChatId, _eventAggregator)
        {
            ChatDisplayName = displayName,
            IsReadOnly = entity.IsLeftGroup,
            IsGroupChat = entity.IsGroupChat,
            UnreadMessagesCount = entity.UnreadMessageCount,
            LastEntry = entity.LastEntry,
            LastEntryTimestamp = entity.LastEntryTimestamp,
            PartnerAvatarStatusViewModel = entity.IsGroupChat ? null : _partnerAvatarFactory.CreatePartnerAvatarStatusViewModel(entity.ChatId),
            PartnerAvatarStatusViewModels = entity.IsGroupChat ? _partnerAvatarFactory.CreatePartnerAvatarStatusViewModels(entity.Partners.Take(4)) : null
        };
        return dataContext;
    }
}
