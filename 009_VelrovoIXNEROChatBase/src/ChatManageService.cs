/*
 * Coordinates a chat session on top of a protocol connection. Connect opens the connection, loads
 * the roster, starts archive retrieval and records the user's own availability, and Disconnect
 * reverses this. While connected, it listens on the event aggregator for UI and protocol events.
 * It turns each event into calls on the message service, chat repository or protocol, often
 * publishing follow-up events so views refresh. Handlers are subscribed at the end of Connect and
 * removed in Disconnect, and Dispose simply performs a Disconnect.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Velrovo.IXNERO.ChatBase.Abstractions.Events;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.Args;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.Data;
using Velrovo.IXNERO.ChatBase.Protocol;
using Velrovo.IXNERO.Events;
using Velrovo.Platform.Logging;
using Velrovo.IXNERO.ChatBase.Protocol.Events;
using Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;

namespace Velrovo.IXNERO.ChatBase;

public sealed class ChatManageService(
    IProtocol protocol,
    IRosterService rosterService,
    IChatArchiveService chatArchiveService,
    IContactService contactService,
    ISessionService sessionService,
    IMessageService messageService,
    IChatRepository chatRepository,
    IEventAggregator eventAggregator)
    : IChatManageService, IDisposable
{
    /// <summary>
    /// Every constructor dependency is null-checked as its field is initialized, so passing null
    /// for any of them fails construction with an ArgumentNullException naming that parameter.
    /// </summary>
    private readonly IChatArchiveService _chatArchiveService =
        chatArchiveService ?? throw new ArgumentNullException(nameof(chatArchiveService));

    private readonly IChatRepository _chatRepository =
        chatRepository ?? throw new ArgumentNullException(nameof(chatRepository));

    private readonly IContactService _contactService = contactService ?? throw new ArgumentNullException(nameof(contactService));
    private readonly IEventAggregator _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
    private readonly IMessageService _messageService = messageService ?? throw new ArgumentNullException(nameof(messageService));
    private readonly IProtocol _protocol = protocol ?? throw new ArgumentNullException(nameof(protocol));

    private readonly IRosterService _rosterService = rosterService ?? throw new ArgumentNullException(nameof(rosterService));

    private readonly ISessionService _sessionService = sessionService ?? throw new ArgumentNullException(nameof(sessionService));
    
    /// <summary>
    /// Going through Disconnect means disposing also closes chat windows, drops the connection,
    /// clears the roster and removes the event subscriptions.
    /// </summary>
    public void Dispose()
    {
        Disconnect();
    }

    /// <summary>
    /// Holds the ConnectionUid returned by the last Connect and is reset to null by Disconnect.
    /// </summary>
    public string? CurrentId { get; private set; }
    public bool IsConnected => _protocol.IsConnected;

    /// <summary>
    /// Runs in order: connect, load roster, optionally start archive retrieval, register own
    /// availability, announce the connection, then subscribe; a throw from the protocol connect
    /// stops everything after it, leaving CurrentId unchanged.
    /// </summary>
    public void Connect(IConnectParameters connectParameters)
    {
        ArgumentNullException.ThrowIfNull(connectParameters);

        var result = _protocol.Connect(connectParameters);
        CurrentId = result.ConnectionUid;

        _rosterService.LoadRoster();

        // Archive retrieval is started on the thread pool and not awaited, so Connect returns
        // before the archive has loaded; with SuppressMessaging set it is skipped entirely.
        if (!connectParameters.SuppressMessaging) Task.Run(_chatArchiveService.RetrieveChatArchive);

        // The user's own contact entry is keyed by the connection uid and given the current
        // protocol resource together with the presence state that the connect call reported.
        _contactService.GetOrAddContactAvailability(CurrentId).AddState(_protocol.GetResource(), result.State);

        _eventAggregator.GetEvent<Abstractions.Events.ConnectionChanged>()
            .Publish(new ConnectionChangedEventArgs(_protocol.IsConnected));

        UnsubscribeToEvents(); //make sure no multi subscription 
        SubscribeToEvents();
    }

    public void Disconnect()
    {
        // Windows are told to close before the protocol is disconnected, while the handlers are
        // still subscribed.
        _eventAggregator.GetEvent<Abstractions.Events.UI.CloseAllChatWindowsRequested>().Publish();

        _protocol.Disconnect();
        _rosterService.ClearAllRosterItems();
        CurrentId = null;
        UnsubscribeToEvents();
        // Listeners always receive false here, regardless of what the protocol reports.
        _eventAggregator.GetEvent<Abstractions.Events.ConnectionChanged>()
            .Publish(new ConnectionChangedEventArgs(false));
    }

    /// <summary>
    ///     Used to propagate events
    /// </summary>
    public void SubscribeToEvents()
    {
        Log.Debug("Subscribing to ChatManageService events.");

        _eventAggregator.GetEvent<ChatStateChangedByProtocol>().Subscribe(OnChatStateChangedByProtocol);

        _eventAggregator.GetEvent<SendNewMessage>().Subscribe(OnSendNewMessage);
        // This handler alone is subscribed for a background thread, so group member additions are
        // processed off the publishing thread.
        _eventAggregator.GetEvent<NewParticipantAddedToGroup>().Subscribe(OnNewParticipantAddedToGroup, ThreadOption.BackgroundThread);
        _eventAggregator.GetEvent<NewGroupChatCreated>().Subscribe(OnNewGroupChatCreated);

        _eventAggregator.GetEvent<ChatWindowOpened>().Subscribe(OnChatWindowOpened);
        _eventAggregator.GetEvent<LeaveGroupRequested>().Subscribe(OnLeaveGroupRequested);
        _eventAggregator.GetEvent<DeleteChatRequested>().Subscribe(OnDeleteChatRequested);
        _eventAggregator.GetEvent<SetChatStateRequested>().Subscribe(OnSetChatStateRequested);
        _eventAggregator.GetEvent<InsertChatToRepo>().Subscribe(OnInsertChatToRepo);
    }

    /// <summary>
    /// Creates a one-to-one chat whose id is also its only partner id; when a chat with that id
    /// already exists the call does nothing, so repeated requests add no duplicates.
    /// </summary>
    private void OnInsertChatToRepo(InsertChatToRepoArgs obj)
    {
        ArgumentNullException.ThrowIfNull(obj);

        if (_chatRepository.GetChat(obj.Id) != null) return;

        _chatRepository.AddChat(obj.Id, [obj.Id], false);
        _chatRepository.AddChatPartner(obj.Id, obj.Id);
    }
    

   
    private void OnSetChatStateRequested(SetChatStateRequestedArgs arg)
    {
        _protocol.SetChatState(arg.To, arg.State);
    }

    private void OnLeaveGroupRequested(LeaveGroupRequestedArgs obj)
    {
        ArgumentNullException.ThrowIfNull(obj);
        _messageService.LeaveGroup(obj.ChatId, obj.NotifySelf);
        _eventAggregator.GetEvent<UpdateChatOverviewWindowRequested>().Publish(new UpdateChatOverviewWindowRequestedArgs());
    }

    private void OnChatWindowOpened(ChatWindowOpenedArgs obj)
    {
        ArgumentNullException.ThrowIfNull(obj);
        ArgumentException.ThrowIfNullOrWhiteSpace(obj.Id);

        // The chat is read back after this repository call so the counts published below reflect
        // its update; the overview entry and the global unread figure get the same value.
        _chatRepository.IncrementOrResetResetCountChat(obj.Id, true);

        var modifiedChat = _chatRepository.GetChat(obj.Id);

        _eventAggregator.GetEvent<UpdateUnreadMessageCountOnOverviewEntry>()
            .Publish(new UpdateUnreadMessageCountOnOverviewEntryArgs(modifiedChat.ChatId,
                modifiedChat.UnreadMessageCount));
        _eventAggregator.GetEvent<Abstractions.Events.UnreadMessageSet>().Publish(modifiedChat.UnreadMessageCount);
    }

    private void OnSendNewMessage(SendNewMessageEventArgs obj)
    {
        ArgumentNullException.ThrowIfNull(obj);
        ArgumentException.ThrowIfNullOrWhiteSpace(obj.ChatId);

        // Only group chats get an explicit participant list: for partners a and b it becomes a, b
        // plus this session's id, while one-to-one chats pass null.
        var chat = _chatRepository.GetChat(obj.ChatId);

        List<string>? participants = null;
        if (chat.IsGroupChat)
        {
            participants = obj.PartnerIds.ToList();
            participants.Add(_sessionService.SessionId);
        }

        Log.Debug(
            $"Sending message to chat ID: {obj.ChatId} with partners: {string.Join(", ", obj.PartnerIds)}");

        // PartnerIds are passed unchanged as recipients; the extended participant list is a
        // separate argument.
        _messageService.SendMessage(obj.PartnerIds, obj.MessageContent, obj.ChatId, obj.ChatName, participants);
    }

    /// <summary>
    ///     Called when ChatServices is disposed
    /// </summary>
    public void UnsubscribeToEvents()
    {
        Log.Debug("Unsubscribing from ChatManageService events.");

        _eventAggregator.GetEvent<ChatStateChangedByProtocol>().Unsubscribe(OnChatStateChangedByProtocol);

        _eventAggregator.GetEvent<SendNewMessage>().Unsubscribe(OnSendNewMessage);
        _eventAggregator.GetEvent<NewParticipantAddedToGroup>().Unsubscribe(OnNewParticipantAddedToGroup);
        _eventAggregator.GetEvent<NewGroupChatCreated>().Unsubscribe(OnNewGroupChatCreated);

        _eventAggregator.GetEvent<ChatWindowOpened>().Unsubscribe(OnChatWindowOpened);
        _eventAggregator.GetEvent<LeaveGroupRequested>().Unsubscribe(OnLeaveGroupRequested);
        _eventAggregator.GetEvent<DeleteChatRequested>().Unsubscribe(OnDeleteChatRequested);
        _eventAggregator.GetEvent<SetChatStateRequested>().Unsubscribe(OnSetChatStateRequested);
        _eventAggregator.GetEvent<InsertChatToRepo>().Unsubscribe(OnInsertChatToRepo);
    }

    /// <summary>
    /// A null argument throws ArgumentNullException, a missing title or group id or a null
    /// participant list throws InvalidOperationException, and an empty participant list returns
    /// without contacting the message service or publishing anything.
    /// </summary>
    private void OnNewParticipantAddedToGroup(NewParticipantAddedToGroupEventArgs eventArg)
    {
        if (eventArg == null)
        {
            throw new ArgumentNullException(nameof(eventArg));
        }
        if (string.IsNullOrEmpty(eventArg.Title))
        {
            throw new InvalidOperationException();
        }
        if (string.IsNullOrEmpty(eventArg.GroupId))
        {
            throw new InvalidOperationException();
        }
        if (eventArg.ParticipantIds == null)
        {
            throw new InvalidOperationException();
        }

        if (!eventArg.ParticipantIds.Any())
        {
            return;
        }

        // Converting to an immutable hash set drops duplicate participant ids before they reach
        // the message service.
        _messageService.AddParticipantToGroup(eventArg.GroupId, eventArg.Title,
            eventArg.ParticipantIds.ToImmutableHashSet());

        _eventAggregator.GetEvent<GroupsMemberChanged>().Publish(new GroupsMemberChangedEventArgs(eventArg.GroupId));
        _eventAggregator.GetEvent<UpdateChatOverviewWindowRequested>().Publish(new UpdateChatOverviewWindowRequestedArgs());
    }

    /// <summary>
    /// Validates like the participant handler but needs no group id: the id comes back from
    /// CreateNewGroup, is used to store the chat locally as a titled group, then to open its window
    /// marked self-invoked.
    /// </summary>
    private void OnNewGroupChatCreated(NewGroupChatCreatedEventArgs eventArg)
    {
        if (eventArg == null)
        {
            throw new ArgumentNullException(nameof(eventArg));
        }
        if (string.IsNullOrEmpty(eventArg.Title))
        {
            throw new InvalidOperationException();
        }
        if (eventArg.ParticipantIds == null)
        {
            throw new InvalidOperationException();
        }

        if (!eventArg.ParticipantIds.Any())
        {
            return;
        }

        var chatId = _messageService.CreateNewGroup(eventArg.Title, eventArg.ParticipantIds.ToImmutableHashSet());

        _chatRepository.AddChat(chatId, eventArg.ParticipantIds, true, eventArg.Title);
        _eventAggregator.GetEvent<OpenChatWindowRequested>().Publish(new OpenChatWindowRequestedArgs(chatId, TriggerSource.SelfInvokedAction));
    }

    private void OnDeleteChatRequested(DeleteChatRequestedArgs obj)
    {
        if (obj == null)
        {
            throw new ArgumentNullException(nameof(obj));
        }

        // Only the chat history is deleted through the message service; no event is published
        // afterwards.
        _messageService.DeleteChatHistory(obj.ChatId);
    }

    private void OnChatStateChangedByProtocol(ChatStateChangedByProtocolEventArgs obj)
    {
        // Translates the protocol-level state event into the abstraction-level ChatStateChanged
        // event, copying only ExternalId and State.
        _eventAggregator.GetEvent<Abstractions.Events.ChatStateChanged>().Publish(
            new ChatStateChangedEventArgs
            {
                ExternalId = obj.ExternalId,
                State = obj.State
            });
    }
}
