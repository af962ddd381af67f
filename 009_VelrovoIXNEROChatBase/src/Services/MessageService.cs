/*
 * Sends chat messages through the protocol's message manager and records incoming ones in the chat
 * repository, publishing UI events as it goes. The constructor subscribes to protocol-received and
 * archiving-finished events, and Dispose removes both subscriptions. Until the archive service
 * reports the archive as retrieved, incoming messages are held in a buffer under a lock. When
 * archiving finishes they are replayed through the same processing path. Group creation, adding
 * members and leaving all send a control message that carries the full member list. Receivers
 * rebuild their partner lists from that member list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Velrovo.IXNERO.ChatBase.Abstractions;
using Velrovo.IXNERO.ChatBase.Abstractions.Events;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.Args;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.Data;
using Velrovo.IXNERO.ChatBase.Protocol;
using Velrovo.IXNERO.ChatBase.Protocol.Events;
using Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;
using Velrovo.IXNERO.Events;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.ChatBase.Services;

public class MessageService : IMessageService, IDisposable
{
    private readonly IChatArchiveService _chatArchiveService;
    private readonly ISessionService _sessionService;
    private readonly IChatRepository _chatRepository;
    private readonly IEventAggregator _eventAggregator;
    private readonly IExternalDelegates _externalDelegates;
    private readonly IProtocol _protocol;
    /// <summary>
    /// Holds messages that arrive before the archive is retrieved. It is also the lock object
    /// shared by the receive handler and the replay in OnArchivingFinished.
    /// </summary>
    private readonly ConcurrentBag<IMessage> _receivedMessage;


    public MessageService(
        IEventAggregator eventAggregator,
        IProtocol protocol,
        IChatRepository chatRepository,
        IExternalDelegates externalDelegates,
        IChatArchiveService chatArchiveService,
        ISessionService sessionService
    )
    {
        _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        _protocol = protocol ?? throw new ArgumentNullException(nameof(protocol));
        _chatRepository = chatRepository ?? throw new ArgumentNullException(nameof(chatRepository));
        _externalDelegates = externalDelegates ?? throw new ArgumentNullException(nameof(externalDelegates));
        _chatArchiveService = chatArchiveService ?? throw new ArgumentNullException(nameof(chatArchiveService));
        _sessionService = sessionService ?? throw new ArgumentNullException(nameof(sessionService));

        _receivedMessage = [];

        eventAggregator.GetEvent<MessageReceivedByProtocol>().Subscribe(OnMessageReceivedByProtocol);
        eventAggregator.GetEvent<ArchivingFinished>().Subscribe(OnArchivingFinished);
    }

    /// <summary>
    /// Returns a snapshot copy, so callers can enumerate it while the bag changes. A ConcurrentBag
    /// does not keep insertion order, so the snapshot has no fixed order.
    /// </summary>
    public IReadOnlyList<IMessage> ReceivedMessages => _receivedMessage.ToImmutableList();

    /// <summary>
    /// The replay in OnArchivingFinished does not clear the buffer, so this is the only call here
    /// that empties it.
    /// </summary>
    public void FlushMessages() => _receivedMessage.Clear();
    
    /// <summary>
    /// The repository stores the Id resolved by GetChatUserInfo, not the raw participant string.
    /// Unlike CreateNewGroup, the control message is sent synchronously. If participantIds already
    /// holds the session id, that id appears twice in the member list.
    /// </summary>
    public void AddParticipantToGroup(string chatId, string title, ImmutableHashSet<string> participantIds)
    {
        // Add participants in ChatDB
        foreach (var participant in participantIds.Where(x => x != _sessionService.SessionId))
        {
            var chatUserInfoResult = _externalDelegates.GetChatUserInfo(participant);
            if (!chatUserInfoResult.Id.StartsWith(_sessionService.SessionId))
            {
                _chatRepository.AddChatPartner(chatId, chatUserInfoResult.Id);
            }
        }

        SendMessage(participantIds, _protocol.MessageManager.GetControlMessage(), chatId, title,
            [.. participantIds, _sessionService.SessionId]);
    }

    /// <summary>
    /// Create a new group chat
    /// </summary>
    /// <param name="title">Title to use as an identifier for the chat handle</param>
    /// <param name="participantIds">List of current SIP network names</param>
    /// <returns>chat id</returns>
    public string CreateNewGroup(string title, ImmutableHashSet<string> participantIds)
    {
        // A fresh GUID is the chat id, and it is returned before the control message has been
        // sent.
        var chatId = Guid.NewGuid().ToString();

        // Add participants in ChatDB
        foreach (var participant in participantIds.Where(x => x != _sessionService.SessionId))
        {
            var chatUserInfoResult = _externalDelegates.GetChatUserInfo(participant);
            if (!chatUserInfoResult.Id.StartsWith(_sessionService.SessionId))
            {
                _chatRepository.AddChatPartner(chatId, chatUserInfoResult.Id);
            }
        }
        
        // The send runs in the background and its result is discarded. If a send fails, nothing is
        // stored and the caller is not told.
        Task.Run(() =>
            SendMessage(participantIds, _protocol.MessageManager.GetControlMessage(), chatId, title,
                [.. participantIds, _sessionService.SessionId])
        );
        return chatId;
    }

    /// <summary>
    /// By default the session user is left out of both the recipients and the member list.
    /// SendMessage then stores the control message as read-only, and receivers drop the session
    /// user from the group. Passing true keeps the session user in both lists.
    /// </summary>
    public void LeaveGroup(string chatId, bool includeSessionId = false)
    {
        // An empty id is rejected with the same ArgumentNullException as null.
        if (string.IsNullOrEmpty(chatId))
        {
            throw new ArgumentNullException(nameof(chatId));
        }

        var chatPartnersQuery = _chatRepository.GetChatPartners(chatId);

        if (!includeSessionId)
        {
            chatPartnersQuery =
                chatPartnersQuery.Where(x => x.Uid != _sessionService.SessionId);
        }



        var partners = chatPartnersQuery
            .Select(p => p.Uid)
            .ToList();
        
        // The chat's stored name is sent as the chat name of the control message.
        var chatHandle = _chatRepository.GetChat(chatId).ChatName;

        SendMessage(partners, _protocol.MessageManager.GetControlMessage(), chatId, chatHandle, partners);
    }
    
    public bool SendMessage(IEnumerable<string> to, string body, string chatId, string chatName,
        IEnumerable<string>? memberIds = null)
    {
        var message = _protocol.MessageManager.GenerateBlankMessageModel();
        message.From = _sessionService.SessionId;
        // This placeholder is only kept if `to` is empty. In that case the loop never runs,
        // success is still true, and the message is stored without being sent to anyone.
        message.To = " ";
        // The body is XML-escaped, so '<' is stored and sent as "&lt;".
        message.Body = System.Security.SecurityElement.Escape(body);

        // With null memberIds no group id, name or members are set, and the read-only test below
        // yields false. Example: null?.Contains(...) is null, and null == false is false.
        var memberList = memberIds?.ToList();
        if (memberList != null)
        {
            // ValidateChatUsers is an optional delegate. When it is present, its result replaces
            // the member list before it is attached.
            if (_externalDelegates.ValidateChatUsers != null)
            {
                memberList = _externalDelegates.ValidateChatUsers(memberList).ToList();
            }

            message.SetGroupMembers(memberList);
            message.SetChatId(chatId);
            message.SetChatName(chatName);
        }

        var success = false;

        try
        {
            // One message object is reused, with only To changed for each recipient. If the third
            // send throws, the first two have already gone out, but success stays false and
            // nothing is stored.
            foreach (var user in to)
            {
                message.To = user;
                _protocol.MessageManager.SendMessage(message);
            }
            success = true;
        }
        catch (Exception)
        {
            // ignored
        }

        if (success)
        {
            // Example: members [a, b] with session user c gives Contains false, so the stored
            // message is read-only, as after leaving a group.
            var isReadOnly = memberList?.Contains(_sessionService.SessionId) == false;
            _chatRepository.AddChatMessage(chatId, message, DateTime.Now, isReadOnly);
        }

        return success;
    }

    public void DeleteChatHistory(string chatId)
    {
        _chatRepository.DeleteChat(chatId);
    }

    /// <summary>
    /// Adds/Updates the chat repository and raises events.
    /// </summary>
    /// <param name="isForwarded">Indicates, that the samba file system was not the central delivery mechanism for this message</param>
    public void ProcessIncomingMessage(IMessage message, bool isForwarded)
    {
        // Group control messages only rewrite membership of existing chats. All other messages are
        // stored and, unless they are control messages, trigger the new-message, window and
        // overview events.
        Log.Debug($"Processing incoming message. id={message.Id}; from={message.From}; isForwarded={isForwarded}; isControlMessage={message.IsControlMessage()}; isGroupChat={message.IsGroupChat}");

        // For one-to-one messages the members are the session user and the sender. If the session
        // user sent the message, the excluded list holds only the session user.
        ImmutableList<string> members = [];
        ImmutableList<string> memberSessionUserExcluded = [];

        if (message.IsGroupChat)
        {
            members = [.. message.GetGroupMembers()];
            memberSessionUserExcluded = [.. members.Where(x => x != _sessionService.SessionId)];
        }
        else
        {
            members = [_sessionService.SessionId, message.From];
            memberSessionUserExcluded = [message.From];
        }

        // use remote chat id for chat partners. Use local chat id for session user.
        var chatId = message.GetChatId(_sessionService.SessionId);

        // A control message for an unknown chat is dropped, so it never creates a chat.
        if (message.IsGroupChat && message.IsControlMessage())
        {
            if (!_chatRepository.ChatExists(chatId))
            {
                return;
            }

            // Only the session user or a current partner may change membership. This check runs
            // before any partner is removed or added.
            if (message.From != _sessionService.SessionId &&
                !_chatRepository.GetChatPartners(chatId).Any(p => p.Uid == message.From))
            {
                Log.Debug($"Ignoring group control message from non-member. chatId={chatId}; messageId={message.Id}; from={message.From};");
                return;
            }

            // The control message is read-only once the session user is no longer in its member
            // list.
            var isReadOnly = !message.GetGroupMembers().Contains(_sessionService.SessionId);

            _chatRepository.AddChatMessage(chatId, message, message.Timestamp.LocalDateTime, isReadOnly);

            // Partners missing from the new member list are removed first, then every listed
            // member is added, so the partner set ends up matching the message.
            _chatRepository.RemoveChatPartnerNotParticipating(chatId,
                _chatRepository.GetChatPartners(chatId)
                    .Where(p => !memberSessionUserExcluded.Contains(p.Uid))
                    .Select(p => p.Uid)
            );

            foreach (var newMember in memberSessionUserExcluded)
            {
                _chatRepository.AddChatPartner(chatId, newMember);
            }

            // If the session user was removed from the group, its open window is asked to close.
            if (!members.Contains(_sessionService.SessionId))
            {
                _eventAggregator.GetEvent<CloseChatWindowRequested>().Publish(new CloseChatWindowRequestedArgs(chatId));
            }

            _eventAggregator.GetEvent<GroupsMemberChanged>()
                .Publish(new GroupsMemberChangedEventArgs(chatId));
            _eventAggregator.GetEvent<UpdateChatOverviewWindowRequested>()
                .Publish(new UpdateChatOverviewWindowRequestedArgs());
            return;
        }

        // Only non-forwarded messages create a missing chat, but forwarded messages are still
        // stored by the next call.
        if (!isForwarded && !_chatRepository.ChatExists(chatId))
        {
            _chatRepository.AddChat(chatId, memberSessionUserExcluded, message.IsGroupChat,
                message.GetChatName());
        }

        Log.Debug($"Adding message to repository. chatId={chatId}; messageId={message.Id}; isControlMessage={message.IsControlMessage()}; isReadonly={!message.GetGroupMembers().Contains(_sessionService.SessionId)};");
        _chatRepository.AddChatMessage(chatId, message, message.Timestamp.LocalDateTime, false);

        // Non-group control messages are stored but raise no events.
        if (!message.IsControlMessage())
        {
            if (!isForwarded)
            {
                // The counter is only updated for messages that are not forwarded.
                _chatRepository.IncrementOrResetResetCountChat(chatId);
            }

            Log.Debug($"Raising new message received event. chatId={chatId}; messageId={message.Id};");

            _eventAggregator.GetEvent<NewMessageReceived>().Publish(new NewMessageReceivedEventArgs(chatId, message.Id));

            // Messages sent by the session user do not request the chat window.
            if (message.From != _sessionService.SessionId)
            {
                Log.Debug($"Raising open chat window event. chatId={chatId};");

                _eventAggregator.GetEvent<OpenChatWindowRequested>()
            .Publish(new OpenChatWindowRequestedArgs(chatId, Abstractions.Events.UI.TriggerSource.InSystem, false));
            }


            Log.Debug($"Raising update chat overview event. chatId={chatId};");

            _eventAggregator.GetEvent<UpdateChatOverviewWindowRequested>()
                .Publish(new UpdateChatOverviewWindowRequestedArgs());
        }
        
    }

    private void OnMessageReceivedByProtocol(MessageReceivedByProtocolEventArgs obj)
    {
        // Once the archive is retrieved, a message whose id is already stored is skipped.
        // Processing errors are logged rather than rethrown.
        if (_chatArchiveService.IsArchiveRetrieved)
        {
            if (_chatRepository.GetChatMessage(obj.Message.Id) == null)
            {
                try
                {
                    ProcessIncomingMessage(obj.Message, obj.IsForwarded);
                    _eventAggregator.GetEvent<MessageReceived>().Publish(new MessageReceivedEventArgs());
                }
                catch (Exception e)
                {
                    Log.Error($"Could not add chat message. from={obj.Id};", exception: e);
                }
            }
        }
        else
        {
            Log.Debug($"Archive is still being retrieved, adding message to buffer. messageId={obj.Message.Id}; from={obj.Id};");
            // The flag is checked again under the lock. If archiving finished in the meantime, the
            // recursive call takes the processing branch, which avoids adding a message after the
            // replay has taken its snapshot. The lock is re-entrant, so the recursive call cannot
            // deadlock.
            lock (_receivedMessage)
            {
                if (_chatArchiveService.IsArchiveRetrieved)
                {
                    OnMessageReceivedByProtocol(obj);
                    return;
                }

                _receivedMessage.Add(obj.Message);
            }
        }
    }

    /// <summary>
    /// The retrieved flag must be set before ArchivingFinished is published. Buffered messages are
    /// replayed as not forwarded, and any already in the repository are skipped.
    /// </summary>
    private void OnArchivingFinished()
    {
        if (!_chatArchiveService.IsArchiveRetrieved)
        {
            throw new InvalidOperationException();
        }

        lock (_receivedMessage)
        {
            Log.Debug($"Archiving finished, processing buffered messages. bufferedMessageCount={ReceivedMessages.Count};");
            foreach (var message in ReceivedMessages)
            {
                if (_chatRepository.GetChatMessage(message.Id) == null)
                {
                    ProcessIncomingMessage(message, false);
                }
            }
        }

        _eventAggregator.GetEvent<UpdateChatOverviewWindowRequested>()
            .Publish(new UpdateChatOverviewWindowRequestedArgs());
    }

    /// <summary>
    /// Removes the two handlers added in the constructor.
    /// </summary>
    public void Dispose()
    {
        _eventAggregator.GetEvent<MessageReceivedByProtocol>().Unsubscribe(OnMessageReceivedByProtocol);
        _eventAggregator.GetEvent<ArchivingFinished>().Unsubscribe(OnArchivingFinished);
    }
}
