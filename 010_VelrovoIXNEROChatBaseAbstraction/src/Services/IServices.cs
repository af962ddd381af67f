using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Services
{
    public interface ISessionService
    {
        string? SessionId { get; }
        bool IsConnected { get; }
    }

    public interface IChatArchiveService
    {
        ConcurrentBag<IMessage> ReceivedMessages { get; }
        bool IsArchiveRetrieved { get; }
        bool IsArchiveCurrentlyRetrieving { get; }
        Task RetrieveChatArchive();
    }

    public interface IMessageService
    {
        IReadOnlyList<IMessage> ReceivedMessages { get; }
        void FlushMessages();
        void AddParticipantToGroup(string chatId, string title, ImmutableHashSet<string> participantIds);
        string CreateNewGroup(string title, ImmutableHashSet<string> participantIds);
        void LeaveGroup(string chatId, bool includeSessionId = false);
        bool SendMessage(IEnumerable<string> to, string body, string chatId, string chatName, IEnumerable<string>? memberIds = null);
        void DeleteChatHistory(string chatId);
        void ProcessIncomingMessage(IMessage message, bool isForwarded);
    }

    public interface IContactService
    {
        IReadOnlyDictionary<string, CumulatedAvailability> ContactAvailabilities { get; }
        CumulatedAvailability GetOrAddContactAvailability(string key);
        bool AddOrSkipContactAvailability(string id, CumulatedAvailability availability);
        bool RemoveContactAvailabilityIfExists(string id);
        bool IsWindowsResourceOnline(string id);
    }

    public interface IRosterService
    {
        IReadOnlyDictionary<string, IRosterItem> RosterItems { get; }
        void LoadRoster();
        bool IsOnRoster(string id);
        void ClearAllRosterItems();
        void SetPresence(Available available, string message = null);
    }

    public interface IPresenceService
    {
        void SetPresence(Available available, string message = null);
        void SetExternalPresence(string id, ExternalPresenceStates state);
        void SetStatusMessage(string id, string message);
        void SetPhonePresence(bool isOnThePhone);
        Available? GetPresenceState(string id);
        Available? GetPresenceState(string id, IRosterItem rosterItem);
        ExternalPresenceStates GetPresence(string id);
        string GetStatusMessage(string id);
    }
}
