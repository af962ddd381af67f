/*
 * Serves chat data to the UI by reading chats, partners and messages from the chat repository and
 * converting them into UI models. Messages are turned into ChatMessage objects through the
 * injected mapper. Contacts come from the external delegates, filtered by the roster service.
 * Window geometry and unread counts are written back through the repository, and chat-state
 * changes are published as events on the event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velrovo.IXNERO.ChatBase.Abstractions;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.Data;
using Velrovo.IXNERO.ChatBase.Data.Mappers;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.UI.Services
{
    public class ChatService : IChatService
    {
        private const int MessagePageSize = 50;

        private IMessageMapper _mapper;
        private readonly IChatRepository _chatRepository;
        private readonly IEventAggregator _eventAggregator;
        private readonly IExternalDelegates _externalDelegates;
        private readonly IRosterService _rosterService;
        private readonly ISessionService _sessionService;


        /// <summary>
        /// Every dependency except the mapper is required and throws ArgumentNullException when
        /// null.
        /// </summary>
        public ChatService(ISessionService sessionService,
                           IChatRepository chatRepository,
                           IRosterService rosterService,
                           IMessageMapper mapper,
                           IExternalDelegates externalDelegates,
                           IEventAggregator eventAggregator)
        {
            _mapper = mapper;
            _chatRepository = chatRepository ?? throw new ArgumentNullException(nameof(chatRepository));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _externalDelegates = externalDelegates ?? throw new ArgumentNullException(nameof(externalDelegates));
            _rosterService = rosterService ?? throw new ArgumentNullException(nameof(rosterService));
            _sessionService = sessionService ?? throw new ArgumentNullException(nameof(sessionService));
        }

        /// <summary>
        /// Returns null when the repository has no chat with this id; otherwise copies the chat's
        /// flags, name and saved window geometry into a new ChatInfoData.
        /// </summary>
        public ChatInfoData GetChatInfo(string chatId)
        {
            var chat = _chatRepository.GetChat(chatId);
            if (chat is null)
            {
                return null;
            }
            else
            {
                return new ChatInfoData()
                {
                    ChatId = chat.ChatId,
                    IsGroupChat = chat.IsGroupChat,
                    ChatName = chat.ChatName,
                    IsReadonly = chat.IsReadOnly,
                    Height = chat.WindowHeight,
                    Width = chat.WindowWidth,
                    WindowY = chat.WindowY,
                    WindowX = chat.WindowX
                };
            }
        }

        public void ClearUnreadCount(string chatId)
        {
            // Passing resetCount: true sets the chat's unread counter back instead of incrementing
            // it.
            _chatRepository.IncrementOrResetResetCountChat(chatId, resetCount: true);
        }

        public IEnumerable<ChatOverviewData> GetChatOverviews()
        {
            // Chats are listed newest activity first by LastEntryTimestamp. The Select is
            // deferred, so mapping happens when the caller enumerates. GetChatPartners is called
            // as each overview is built, and the partner mapping runs whenever Partners is
            // enumerated.
            return _chatRepository.GetAllChats()
                                  .OrderByDescending(p => p.LastEntryTimestamp)
                                  .Select(x => new ChatOverviewData()
                                  {
                                      ChatId = x.ChatId,
                                      DisplayName = x.ChatName,
                                      IsGroupChat = x.IsGroupChat,
                                      IsLeftGroup = x.IsReadOnly,
                                      Partners = _chatRepository.GetChatPartners(x.ChatId)
                                                                .Select(p => new ChatPartnerModel()
                                                                {
                                                                    ExternalId = p.Uid,
                                                                    IsActive = p.Participating
                                                                }),
                                      LastEntryTimestamp = x.LastEntryTimestamp,
                                      UnreadMessageCount = x.UnreadMessageCount
                                  });
        }

        public IEnumerable<ChatPartnerModel> GetChatPartners(string chatId)
        {
            // Unlike the partners built in GetChatOverviews, these models also carry the ChatId.
            return _chatRepository.GetChatPartners(chatId)
                                  .Select(p => new ChatPartnerModel()
                                  {
                                      ExternalId = p.Uid,
                                      IsActive = p.Participating,
                                      ChatId = p.ChatId
                                  });
        }

        public Velrovo.IXNERO.ChatBase.Abstractions.Models.ChatMessage GetChatMessage(string messageId)
        {
            var result = _chatRepository.GetChatMessage(messageId);

            return _mapper.MapToChatMessage(result);
        }

        /// <summary>
        /// One page of MessagePageSize messages, skipping the currentMessageCount already loaded.
        /// </summary>
        public IEnumerable<Velrovo.IXNERO.ChatBase.Abstractions.Models.ChatMessage> GetChatMessages(string chatId, int currentMessageCount, bool descending = false)
        {
            // With currentMessageCount 100, the repository skips the first 100 rows in the chosen
            // order and returns up to 50. The mapping runs as the caller enumerates.
            return _chatRepository.GetChatMessages(chatId, descending, MessagePageSize, currentMessageCount)
                                  .Select(_mapper.MapToChatMessage);
        }

        public IEnumerable<ChatUserInfo> GetAllContacts()
        {
            // The null-conditional yields null when no delegate is set, and the array fallback
            // turns that into an empty list. Only users with a roster entry that is not pending
            // remain.
            var users = _externalDelegates.GetAllChatUserExternally?.Invoke()
                                                                  .Where(x => _rosterService.RosterItems.TryGetValue(x.Id, out var item) && !item.Pending);
            return users ?? Array.Empty<ChatUserInfo>();
        }

        public void ResetWindowPositions()
        {
            _chatRepository.ResetWindowPositions();
        }

        /// <summary>
        /// Forwards the window size and position for one chat to the repository; GetChatInfo reads
        /// them back as Width, Height, WindowX and WindowY.
        /// </summary>
        public void UpdateChatDimensionPositions(string chatId, double windowWidth, double windowHeight, double windowX, double windowY)
        {
            _chatRepository.UpdateChatWindowParameters(chatId, windowWidth, windowHeight, windowX, windowY);
        }

        public void SetChatState(IEnumerable<string> to, ChatState state)
        {
            // this gets called from the main thread, so we have to force thread synchronization to not 
            // block ourselves
            Task.Run(() => _eventAggregator.GetEvent<SetChatStateRequested>().Publish(new SetChatStateRequestedArgs(to, state)));
        }

        public Velrovo.IXNERO.ChatBase.Abstractions.Models.ChatMessage GetLastMessage(string chatId)
        {
            // Descending order with count 1 asks for the newest message only. The null-conditional
            // also covers a null result, and an empty chat returns null without calling the
            // mapper.
            var msg = _chatRepository.GetChatMessages(chatId, descending: true, count: 1)
                                     ?.FirstOrDefault();

            if (msg is null)
            {
                return null;
            }

            return _mapper.MapToChatMessage(msg);
        }
    }
}
