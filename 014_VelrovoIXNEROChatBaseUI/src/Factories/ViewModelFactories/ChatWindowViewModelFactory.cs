/*
 * Creates the view model for one chat window. It reads chat info, partners and message history
 * from the chat service and maps them into data contexts. One color picker per window is shared by
 * partners, history and new message bubbles. The window view model also gets creation delegates,
 * so it can later build message bubbles, partner lists and the group dialog itself. The emoji
 * contexts are shared across windows and are unloaded in Dispose.
 */
using System.Collections.Immutable;

using Velrovo.IXNERO.ChatBase.Abstractions;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Factories;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Utilities;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.ChatBase.UI.Screens.Controls;
using Velrovo.IXNERO.ChatBase.UI.Screens.Windows;
using Velrovo.IXNERO.ChatBase.UI.Services;
using Velrovo.IXNERO.Events;
using Velrovo.Platform.Toolbox;


namespace Velrovo.IXNERO.ChatBase.UI.Factories.ViewModelFactories;

public class ChatWindowViewModelFactory(IChatService chatService,
IPresenceService presenceService,
ISessionService sessionService,
IExternalDelegates externalDelegates,
IEventAggregator eventAggregator,
INewGroupDialogViewModelFactory groupDialogFactory,
IPartnerAvatarStatusViewModelFactory partnerAvatarFactory)
    : IChatWindowViewModelFactory, IDisposable
{
    private readonly IChatService _chatService = chatService ?? throw new ArgumentNullException(nameof(chatService));
    /// <summary>
    /// The emoji contexts are created once from the resources and shared by every window's
    /// collection and by Dispose.
    /// </summary>
    private readonly IEnumerable<EmojiDataContext> _emojiDataContexts = PopulateDefaultEmojis().ToList();
    private readonly IEventAggregator _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
    private readonly IExternalDelegates _externalDelegates = externalDelegates ?? throw new ArgumentNullException(nameof(externalDelegates));
    private readonly INewGroupDialogViewModelFactory _groupDialogFactory = groupDialogFactory ?? throw new ArgumentNullException(nameof(groupDialogFactory));
    private readonly IPartnerAvatarStatusViewModelFactory _partnerAvatarFactory = partnerAvatarFactory ?? throw new ArgumentNullException(nameof(partnerAvatarFactory));
    private readonly IPresenceService _presenceService = presenceService ?? throw new ArgumentNullException(nameof(presenceService));
    private readonly ISessionService _sessionService = sessionService ?? throw new ArgumentNullException(nameof(sessionService));

    public IChatWindowViewModel CreateChatWindowViewModel(string chatId)
    {
        // Throws for null, empty or whitespace ids before any service call.
        ArgumentException.ThrowIfNullOrWhiteSpace(chatId);

        // The picker is created once per window, so every color for this window comes from the
        // same instance.
        var colorPicker = new ChatMessageColorPicker();

        var partnersDataContexts = CreatePartnersViewModel(chatId, colorPicker);
        var chatInfo = _chatService.GetChatInfo(chatId);
        var chatName = chatInfo.ChatName;

        if (!chatInfo.IsGroupChat)
        {
            // For one-on-one chats the window title comes from the partner's user info, not from
            // ChatName.
            chatName = _externalDelegates.GetChatUserInfo(chatId).DisplayName;
        }

        var chatWindowViewModel = new ChatWindowViewModel(chatId,
            chatName,
            chatInfo.IsReadonly,
            chatInfo.IsGroupChat,
            partnersDataContexts,
            CreateChatHistoryViewModel(chatId, colorPicker),
            colorPicker,
            _eventAggregator,
            _groupDialogFactory.CreateNewGroupDialogViewModel,
            CreateMessageBubbleDataContext,
            CreatePartnersViewModel,
            _chatService,
            _sessionService)
        {
            Width = chatInfo.Width,
            Height = chatInfo.Height,
            Top = chatInfo.WindowY,
            Left = chatInfo.WindowX,
            ThemePath = UIBootstrapper.ChatUISettings.ThemePath,
            CallButtonCommand = new RelayCommand(() =>
            {
                // The partner is looked up at click time. If DialNumber is null, the click does
                // nothing.
                var partner = _externalDelegates.GetChatUserInfo(chatId);
                _externalDelegates.DialNumber?.Invoke(partner.PhoneNumber);
            }, () =>
            {
                // Calling is enabled only for one-on-one chats; chatInfo is captured from the time
                // of creation.
                return !chatInfo.IsGroupChat;
            }),
            Emojis = new System.Collections.ObjectModel.ObservableCollection<IEmojiDataContext>(_emojiDataContexts)
        };
        return chatWindowViewModel;
    }

    /// <summary>
    /// Unloads only the emoji contexts that implement IViewModelUnload; the rest are left as they
    /// are.
    /// </summary>
    public void Dispose()
    {
        _emojiDataContexts.ForEach(item =>
        {
            (item as IViewModelUnload)?.Unload();
        });
    }

    /// <summary>
    /// This is an iterator; the field initializer's ToList runs it once.
    /// </summary>
    private static IEnumerable<EmojiDataContext> PopulateDefaultEmojis()
    {
        foreach (var emojiItem in ResourceUtility.GetAllEmojiResourceWithCode())
        {
            yield return new(emojiItem.emojiBitmap, emojiItem.emojiCode, emojiItem.emojiName);
        }
    }

    #region Create view models

    protected virtual IEnumerable<IChatPartnerDataContext> CreatePartnersViewModel(string chatId, IChatMessageColorPicker colorPicker)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(chatId);

        var chatPartners = _chatService.GetChatPartners(chatId);
        // Deferred: the presence, user-info and avatar lookups run when the result is enumerated.
        return chatPartners.Select(x => MapToChatPartnerViewModel(x, colorPicker));
    }

    protected virtual IMessageBubbleDataContext CreateMessageBubbleDataContext(string messageId, IChatMessageColorPicker colorPicker)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(messageId, nameof(messageId));

        var chatMessage = _chatService.GetChatMessage(messageId);

        return MapToChatMessageDataContext(chatMessage, _sessionService.SessionId, colorPicker);
    }

    protected virtual IChatHistoryViewModel CreateChatHistoryViewModel(string chatId, IChatMessageColorPicker colorPicker)
    {
        // The first page is fetched newest first from count 0 and then reversed, so the history
        // starts in ascending order. CreateMessagesDataContexts is passed on so the history can
        // load more with a later count.
        var messageDataContexts = CreateMessagesDataContexts(chatId, colorPicker, 0, true).Reverse();

        return new ChatHistoryViewModel(
            chatId,
            colorPicker,
            messageDataContexts,
            CreateMessagesDataContexts);
    }

    protected virtual IEnumerable<IMessageBubbleDataContext> CreateMessagesDataContexts(
        string chatId,
        IChatMessageColorPicker colorPicker,
        int currentMessageCount,
        bool descending = false)
    {
        // Control messages are removed after fetching, so a page can hold fewer bubbles than the
        // service returned.
        return _chatService.GetChatMessages(chatId, currentMessageCount, descending)
            .Where(x => !x.Message.IsControlMessage())
            .Select(x => MapToChatMessageDataContext(x, _sessionService.SessionId, colorPicker));
    }

    #endregion

    #region Mapping

    protected virtual IChatPartnerDataContext MapToChatPartnerViewModel(ChatPartnerModel entity, IChatMessageColorPicker colorPicker)
    {
        _presenceService.GetPresenceState(entity.ExternalId);

        var partnerInfo = new ChatPartnerDataContext(entity.ExternalId, _externalDelegates, _eventAggregator);

        var chatUserInfo = _externalDelegates.GetChatUserInfo(entity.ExternalId);
        partnerInfo.PartnerDisplayName = chatUserInfo.DisplayName;
        partnerInfo.PartnerColor = colorPicker.PickColor(entity.ExternalId);
        partnerInfo.PartnerAvatarStatusViewModel = _partnerAvatarFactory.CreatePartnerAvatarStatusViewModel(entity.ExternalId);

        return partnerInfo;
    }

    protected virtual IMessageBubbleDataContext MapToChatMessageDataContext(ChatMessage entity, string sessionId, IChatMessageColorPicker colorPicker)
    {
        var chatUserInfo = _externalDelegates.GetChatUserInfo(entity.Message.From);
        // A message counts as incoming whenever its sender differs from the session id. The color
        // is picked by sender id, the same key used for partner colors.
        var messageDataContext = new MessageBubbleDataContext()
        {
            Content = entity.Message.Body,
            IsIncoming = entity.Message.From != sessionId,
            SenderName = chatUserInfo.DisplayName,
            SenderExternalId = chatUserInfo.Id,
            Timestamp = entity.TimeStamp,
            DisplayColor = colorPicker.PickColor(entity.Message.From)
        };
        return messageDataContext;
    }
    #endregion
}
