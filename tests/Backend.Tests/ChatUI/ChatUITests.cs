using System.Collections.Immutable;
using Velrovo.IXNERO.ChatBase;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.Data;
using Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;
using Velrovo.IXNERO.ChatBase.Data.Mappers;
using Velrovo.IXNERO.ChatBase.UI;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Factories;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.ChatBase.UI.Factories.ViewModelFactories;
using Velrovo.IXNERO.ChatBase.UI.Screens.Controls;
using Velrovo.IXNERO.ChatBase.UI.Services;
using Velrovo.IXNERO.Events;
using Xunit;

namespace Backend.Tests.ChatUI;

/// <summary>
/// The chat UI's rules that run without WPF: the overview, the group dialog's contacts, the chat
/// service's chat state, and the daily window update. WPF itself can't run here.
/// </summary>
public class ChatUITests
{
    private readonly Repo _repo = new();
    private readonly Externals _externals = new();
    private readonly Roster _roster = new();
    private readonly EventAggregator _events = new();
    private readonly ChatService _service;

    public ChatUITests()
    {
        _service = new ChatService(new Session(), _repo, _roster, new Mapper(), _externals, _events);
    }

    [Fact]
    public void Overview_ShowsChatsNewestFirstWithGroupTitleAndUnreadCount_AndClickOpensWindow()
    {
        _repo.Chats.Add(new Chat { ChatId = "carl@x", UnreadMessageCount = 3, LastEntryTimestamp = new DateTime(2024, 1, 1) });
        _repo.Chats.Add(new Chat { ChatId = "g1", ChatName = "Team", IsGroupChat = true, LastEntryTimestamp = new DateTime(2024, 2, 1) });
        _repo.Partners.Add(new Partner { ChatId = "g1", Uid = "anna@x", Participating = true });
        _repo.Partners.Add(new Partner { ChatId = "g1", Uid = "ben@x", Participating = true });
        _repo.Partners.Add(new Partner { ChatId = "carl@x", Uid = "carl@x", Participating = true });

        var overview = new ChatOverviewViewModelFactory(_service, _externals, _events, new Avatars()).CreateOverviewViewModel();

        var entries = overview.ChatOverviews.ToList();
        Assert.Equal(["Team (3 Participants)", "Carl"], entries.Select(x => x.ChatDisplayName));
        Assert.Equal("A. Berg, Ben, You", entries[0].LastEntry);
        Assert.Equal("", ChatHelperMethods.CreatePartnersTitle(_externals, [], excludeSelfIndicator: true));
        Assert.Equal([0, 3], entries.Select(x => x.UnreadMessagesCount));

        OpenChatWindowRequestedArgs opened = null;
        _events.GetEvent<OpenChatWindowRequested>().Subscribe(x => opened = x);
        entries[1].ChatClicked.Execute(null);
        Assert.Equal("carl@x", opened.Id);
        Assert.Equal(TriggerSource.SelfInvokedAction, opened.TriggerSource);
    }

    [Fact]
    public void GroupDialog_OffersRosterContactsOnly_AndMarksCurrentMembers()
    {
        _externals.All = [User("anna@x"), User("ben@x"), User("dora@x"), User("eve@x")];
        _roster.Items["anna@x"] = new Item(false);
        _roster.Items["ben@x"] = new Item(false);
        _roster.Items["dora@x"] = new Item(true);

        var dialog = new GroupDialogViewModelFactory(_service, new Avatars())
            .CreateNewGroupDialogViewModel("g1", ImmutableList.Create("anna@x"));

        Assert.Equal(["anna@x", "ben@x"], dialog.Chats.Select(x => x.ExternalId));
        Assert.Equal(["anna@x"], dialog.InitialGroupUsers.Select(x => x.ExternalId));
    }

    [Fact]
    public void SetChatState_IsPublishedForThePartners()
    {
        using var published = new ManualResetEventSlim();
        SetChatStateRequestedArgs request = null;
        _events.GetEvent<SetChatStateRequested>().Subscribe(x => { request = x; published.Set(); });

        _service.SetChatState(["anna@x", "ben@x"], ChatState.TypingText);

        Assert.True(published.Wait(5000));
        Assert.Equal(["anna@x", "ben@x"], request.To);
        Assert.Equal(ChatState.TypingText, request.State);
    }

    [Fact]
    public void PeriodicWindowUpdater_UpdatesOncePerDay()
    {
        var updates = 0;
        using var woken = new AutoResetEvent(false);
        using var updater = new PeriodicWindowUpdater(() => { updates++; woken.Set(); });
        updater.BeginUpdate();

        updater.AllowWaitingThreadToProceed();
        Assert.True(woken.WaitOne(5000));
        updater.AllowWaitingThreadToProceed();
        Thread.Sleep(300);
        updater.StopUpdates();

        Assert.Equal(1, updates);
    }

    private static ChatUserInfo User(string id) => new() { Id = id, DisplayName = id };

    private sealed class Externals : IExternalDelegates
    {
        public IEnumerable<ChatUserInfo> All { get; set; } = [];
        public Func<string, byte[]?>? GetAvatarExternally { get; set; }
        public Func<IEnumerable<string>, IEnumerable<string>>? ValidateChatUsers { get; set; }
        public Func<string, ChatUserInfo>? GetChatUserExternally { get; set; }
        public Func<IEnumerable<ChatUserInfo>>? GetAllChatUserExternally { get => () => All; set { } }
        public Action<string>? DialNumber { get; set; }
        public Func<string, ExternalPresenceStates>? GetExternalPresence { get; set; }
        public Func<string, string>? GetStatusMessage { get; set; }

        public ChatUserInfo GetChatUserInfo(string id) => new()
        {
            Id = id,
            DisplayName = id switch { "anna@x" => "Anna Maria Berg", "ben@x" => "Ben", "carl@x" => "Carl", _ => id }
        };
    }

    private sealed class Roster : IRosterService
    {
        public Dictionary<string, IRosterItem> Items { get; } = new();
        public IReadOnlyDictionary<string, IRosterItem> RosterItems => Items;
        public void LoadRoster() => throw new NotSupportedException();
        public bool IsOnRoster(string id) => Items.ContainsKey(id);
        public void ClearAllRosterItems() => Items.Clear();
        public void SetPresence(Available available, string message = null) => throw new NotSupportedException();
    }

    private sealed class Item(bool pending) : IRosterItem
    {
        public object ProtocolSpecificItem => null;
        public string GetId() => null;
        public bool Pending { get; set; } = pending;
    }

    private sealed class Session : ISessionService
    {
        public string? SessionId => "me@x";
        public bool IsConnected => true;
    }

    private sealed class Avatars : IPartnerAvatarStatusViewModelFactory
    {
        public IPartnerAvatarStatusViewModel CreatePartnerAvatarStatusViewModel(string chatId) => null;

        public IEnumerable<IPartnerAvatarStatusViewModel> CreatePartnerAvatarStatusViewModels(IEnumerable<ChatPartnerModel> partners) =>
            partners.Select(x => CreatePartnerAvatarStatusViewModel(x.ExternalId));
    }

    private sealed class Mapper : IMessageMapper
    {
        public ChatMessage MapToChatMessage(IChatMessageDataHolder entity) => new() { FileName = entity.Message };
    }

    private sealed class Chat : IChatDataHolder
    {
        public string ChatId { get; set; }
        public string ChatName { get; set; }
        public bool IsGroupChat { get; set; }
        public int UnreadMessageCount { get; set; }
        public DateTime LastEntryTimestamp { get; set; }
        public bool IsReadOnly { get; set; }
        public double WindowWidth { get; set; }
        public double WindowHeight { get; set; }
        public double WindowY { get; set; }
        public double WindowX { get; set; }
    }

    private sealed class Partner : IChatPartnerDataHolder
    {
        public string Uid { get; set; }
        public string ChatId { get; set; }
        public int PartnerId { get; set; }
        public bool Participating { get; set; }
    }

    /// <summary>
    /// Keeps chats and partners in lists.
    /// </summary>
    private sealed class Repo : IChatRepository
    {
        public List<Chat> Chats { get; } = [];
        public List<Partner> Partners { get; } = [];

        public IEnumerable<IChatMessageDataHolder> GetChatMessages(string chatId, bool descending = false, int? limit = null, int? offset = null) => [];

        public IChatDataHolder GetChat(string chatId) => Chats.FirstOrDefault(x => x.ChatId == chatId);
        public IEnumerable<IChatDataHolder> GetAllChats(bool includeEmptyMessageChats = true) => Chats;
        public IEnumerable<IChatPartnerDataHolder> GetChatPartners(string chatId) => Partners.Where(x => x.ChatId == chatId);
        public bool ChatExists(string chatId) => GetChat(chatId) != null;
        public IChatMessageDataHolder GetChatMessage(string messageId) => throw new NotSupportedException();
        public void AddChatMessage(string chatId, IMessage message, DateTime timeStamp, bool isReadonly, bool isArchive = false) => throw new NotSupportedException();
        public void ResetWindowPositions() => throw new NotSupportedException();
        public string GetChatIdFromUid(string uid) => throw new NotSupportedException();
        public void AddChat(string chatId, IEnumerable<string> chatPartners, bool isGroup, string? chatName = null, bool isArchive = false) => throw new NotSupportedException();
        public void IncrementOrResetResetCountChat(string chatId, bool reset) => throw new NotSupportedException();
        public bool AddChatPartner(string chatId, string partnerId) => throw new NotSupportedException();
        public bool RemoveChatPartnerNotParticipating(string chatId, IEnumerable<string> memberIds) => throw new NotSupportedException();
        public void UpdateChat(string chatId, DateTime lastDate, bool isReadOnly, bool? isValid = null) => throw new NotSupportedException();
        public void UpdateChatWindowParameters(string chatId, double windowWidth, double windowHeight, double windowX, double windowY, bool? isValid = null) => throw new NotSupportedException();
        public void DeleteChat(string chatId) => throw new NotSupportedException();
        public void RemoveNonArchiveMessages(DateTime from, DateTime to) => throw new NotSupportedException();
        public string GetSetting(string key) => throw new NotSupportedException();
        public void SetSetting(string key, string value) => throw new NotSupportedException();
        public void EraseDb() => throw new NotSupportedException();
        public void Dispose() { }
    }
}
