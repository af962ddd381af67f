using System.Collections.Concurrent;
using Sharp.Xmpp.Client;
using Sharp.Xmpp.Extensions;
using Sharp.Xmpp.Im;
using Velrovo.IXNERO.ChatBase;
using Velrovo.IXNERO.ChatBase.Abstractions.Events;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.Args;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.Data;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Data;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Data.Entities;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Extensions;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Mappers;
using Velrovo.IXNERO.Events;
using Xunit;
using ChatState = Velrovo.IXNERO.ChatBase.Abstractions.Models.ChatState;
using XmppChatState = Sharp.Xmpp.Extensions.ChatState;

namespace Backend.Tests.Chat;

/// <summary>
/// The chat core as the business layer starts it (CoreBootstrapper.Bootstrap with the real
/// protocol, repository, crypt and mapper), logged in as alice against prosody; the other users
/// are plain XMPP clients.
/// </summary>
public sealed class ChatFixture : IDisposable
{
    public const string Alice = "alice@localhost";
    public ProsodyServer Server { get; } = new("alice", "bob", "carol", "dave", "erin", "frank", "gina");
    public EventAggregator Events { get; } = new();
    public DataCrypt Crypt { get; } = new();
    public IChatRepository Repository { get; }
    public IChatManageService Chat { get; }

    public ChatFixture()
    {
        // The core is one per process and the client tests get this one: its database outlives the fixture.
        var repository = new ChatRepository(Path.Combine(Backend.Tests.Data.TestConfigHome.Folder, "alice-chat.db"), Crypt);
        Repository = repository;
        CoreBootstrapper.Bootstrap(() => Events, () => new XmppProtocol(repository, Events), () => Crypt, () => repository,
            new XmppMessageMapper(Crypt));
        Chat = Get<IChatManageService>();

        // Sent while alice has never been online: her first connect must fetch them from the archive.
        using var erin = Peer("erin");
        OfflineIds = [erin.Send("While you were away").Id, erin.Send("Second one").Id];
        erin.Client.GetRoster();
    }

    public string[] OfflineIds { get; }

    public T Get<T>() where T : class => CoreBootstrapper.Container!.GetInstance<T>();

    public XmppProtocolConnectParameter Login(string password = ProsodyServer.Password) =>
        new(ProsodyServer.Host, Server.Port, "alice", password, "win-desk", false);

    /// <summary>Connects alice unless she is, and waits until the archive run after connecting has finished.</summary>
    public void EnsureConnected()
    {
        if (Chat.IsConnected) return;
        var archived = Wait<ArchivingFinished>();
        Chat.Connect(Login());
        archived.Wait();
    }

    /// <summary>A task that completes with the next payload of event E that matches.</summary>
    public Task<T> Wait<E, T>(Func<T, bool>? match = null) where E : PubSubEvent<T>, new()
    {
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Action<T>? handler = null;
        handler = p =>
        {
            if (match != null && !match(p)) return;
            done.TrySetResult(p);
        };
        Events.GetEvent<E>().Subscribe(handler);
        return done.Task.WaitAsync(TimeSpan.FromSeconds(15)).ContinueWith(t =>
        {
            Events.GetEvent<E>().Unsubscribe(handler);
            return t.Result;
        });
    }

    public Task Wait<E>() where E : PubSubEvent, new()
    {
        var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        Events.GetEvent<E>().Subscribe(() => done.TrySetResult());
        return done.Task.WaitAsync(TimeSpan.FromSeconds(30));
    }

    public Peer Peer(string user, string resource = "test") => new(user, Server.Port, resource);

    public void Dispose()
    {
        Chat.Disconnect();
        Server.Dispose();
    }
}

/// <summary>A second XMPP user on the replacement client, recording what reaches it.</summary>
public sealed class Peer : IDisposable
{
    public XmppClient Client { get; }
    public string Jid { get; }
    public BlockingCollection<Message> Messages { get; } = new();
    public BlockingCollection<StatusEventArgs> Statuses { get; } = new();
    public BlockingCollection<Sharp.Xmpp.Extensions.ChatStateChangedEventArgs> States { get; } = new();

    public Peer(string user, int port, string resource)
    {
        Jid = user + "@" + ProsodyServer.Host;
        Client = new XmppClient(ProsodyServer.Host, port) { DefaultTimeOut = 10000 };
        Client.Message += (_, e) => Messages.Add(e.Message);
        Client.StatusChanged += (_, e) => Statuses.Add(e);
        Client.ChatStateChanged += (_, e) => States.Add(e);
        Client.Connect(resource);
        Client.Authenticate(user, ProsodyServer.Password);
    }

    public static T Next<T>(BlockingCollection<T> items, Func<T, bool> match)
    {
        var deadline = DateTime.Now.AddSeconds(15);
        while (items.TryTake(out var item, deadline - DateTime.Now > TimeSpan.Zero ? deadline - DateTime.Now : TimeSpan.Zero))
            if (match(item)) return item;
        throw new TimeoutException("Nothing matching arrived.");
    }

    public Message Send(string body, Action<Message>? decorate = null)
    {
        var message = new Message(ChatFixture.Alice, body);
        decorate?.Invoke(message);
        Client.SendMessage(message);
        return message;
    }

    /// <summary>Publishes a user activity (XEP-0108) through PEP, which the replacement client has no call for.</summary>
    public void PublishActivity(string activity) =>
        typeof(XmppClient).GetMethod("Send", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(Client,
        [$"<iq type='set' id='act'><pubsub xmlns='http://jabber.org/protocol/pubsub'><publish node='http://jabber.org/protocol/activity'><item>" +
         $"<activity xmlns='http://jabber.org/protocol/activity'>{activity}</activity></item></publish></pubsub></iq>"]);

    public void Dispose() => Client.Dispose();
}

public class ChatCoreTests(ChatFixture f) : IClassFixture<ChatFixture>
{
    [Fact]
    public async Task ConnectsAndDisconnects_WrongPasswordFails()
    {
        f.EnsureConnected();
        f.Chat.Disconnect();
        var up = f.Wait<ConnectionChanged, ConnectionChangedEventArgs>(a => a.IsConnected);
        var archived = f.Wait<ArchivingFinished>();
        f.Chat.Connect(f.Login());
        await up;
        await archived;
        Assert.True(f.Chat.IsConnected);
        Assert.Equal(ChatFixture.Alice, f.Chat.CurrentId);

        var down = f.Wait<ConnectionChanged, ConnectionChangedEventArgs>(a => !a.IsConnected);
        f.Chat.Disconnect();
        await down;
        Assert.False(f.Chat.IsConnected);

        Assert.ThrowsAny<System.Security.Authentication.AuthenticationException>(() => f.Chat.Connect(f.Login("wrong")));
        Assert.False(f.Chat.IsConnected);
    }

    [Fact]
    public async Task RosterAndPresence_BothWays_PhoneFoldsIn()
    {
        f.EnsureConnected();
        Assert.True(f.Get<IRosterService>().IsOnRoster("bob@localhost"));

        var online = f.Wait<PresenceChanged, ContactPresenceEventArgs>(a => a.Id == "bob@localhost" && a.Available == Available.Online);
        using var bob = f.Peer("bob");
        await online;
        var presence = f.Get<IPresenceService>();
        // One resource going offline leaves the contact online while another one is.
        f.Peer("bob", "mobile").Dispose();
        await Task.Delay(300);
        var processed = f.Wait<ChatStateChanged, Velrovo.IXNERO.ChatBase.Abstractions.Events.Args.ChatStateChangedEventArgs>(a => a.ExternalId == bob.Jid);
        bob.Client.SetChatState(ChatFixture.Alice, XmppChatState.Active);
        await processed;
        Assert.Equal(Available.Online, presence.GetPresenceState("bob@localhost"));

        var onThePhone = f.Wait<PresenceChanged, ContactPresenceEventArgs>(a => a.Id == bob.Jid && a.OnThePhone);
        bob.PublishActivity("<talking><on_the_phone/></talking>");
        Assert.Equal(Available.Away, (await onThePhone).Available);
        var offThePhone = f.Wait<PresenceChanged, ContactPresenceEventArgs>(a => a.Id == bob.Jid && !a.OnThePhone);
        bob.PublishActivity("");
        Assert.Equal(Available.Online, (await offThePhone).Available);

        presence.SetPresence(Available.Away, "at lunch");
        var status = Peer.Next(bob.Statuses, s => s.Jid.GetBareJid() == ChatFixture.Alice && s.Status.Availability == Availability.Away);
        Assert.Equal("at lunch", status.Status.Message);

        var phone = f.Wait<PresenceChanged, ContactPresenceEventArgs>(a => a.Id == ChatFixture.Alice && a.OnThePhone);
        presence.SetPhonePresence(true);
        var own = await phone;
        Assert.True(own.OnThePhone);
        Assert.Equal(Available.Away, own.Available);
        presence.SetPhonePresence(false);

        var gone = f.Wait<PresenceChanged, ContactPresenceEventArgs>(a => a.Id == "bob@localhost");
        bob.Client.SetStatus(Availability.Unavailable);
        Assert.Equal(Available.Offline, (await gone).Available);
    }

    [Fact]
    public async Task ReceivesAndSendsMessages_StoredEncrypted()
    {
        f.EnsureConnected();
        using var carol = f.Peer("carol");

        var received = f.Wait<NewMessageReceived, NewMessageReceivedEventArgs>(a => a.ChatId == carol.Jid);
        var sent = carol.Send("Hello <Alice>");
        Assert.Equal(sent.Id, (await received).MessageId);

        var row = f.Repository.GetChatMessage(sent.Id);
        Assert.DoesNotContain("Hello", row.Message);
        Assert.Contains("Hello &lt;Alice&gt;", f.Crypt.Decrypt(row.Message));
        Assert.Equal("Hello <Alice>", f.Get<Velrovo.IXNERO.ChatBase.Data.Mappers.IMessageMapper>().MapToChatMessage(row).Message.Body);

        f.Events.GetEvent<SendNewMessage>().Publish(new SendNewMessageEventArgs("Hi Carol", carol.Jid, [carol.Jid], null));
        var reply = Peer.Next(carol.Messages, m => m.Body != null);
        Assert.Equal("Hi Carol", reply.Body);
        Assert.Equal(2, f.Repository.GetChatMessages(carol.Jid).Count());
    }

    [Fact]
    public async Task GroupChat_CreateAddLeave_ThroughControlMessages()
    {
        f.EnsureConnected();
        using var dave = f.Peer("dave");
        using var erin = f.Peer("erin");
        var control = new XmppMessageManager(null!).GetControlMessage();

        var opened = f.Wait<OpenChatWindowRequested, OpenChatWindowRequestedArgs>();
        f.Events.GetEvent<NewGroupChatCreated>().Publish(new NewGroupChatCreatedEventArgs("Team", [dave.Jid]));
        var chatId = (await opened).Id;
        var invite = Peer.Next(dave.Messages, m => m.GetGroupChatId() == chatId);
        Assert.Equal(control, invite.Body);
        Assert.Equal("Team", invite.GetChatName());
        Assert.Equal([ChatFixture.Alice, dave.Jid], invite.GetGroupMembers().Order());
        Assert.True(f.Repository.GetChat(chatId).IsGroupChat);

        var changed = f.Wait<GroupsMemberChanged, GroupsMemberChangedEventArgs>(a => a.ChatId == chatId);
        f.Events.GetEvent<NewParticipantAddedToGroup>().Publish(new NewParticipantAddedToGroupEventArgs(chatId, "Team", [erin.Jid]));
        await changed;
        Assert.Contains(ChatFixture.Alice, Peer.Next(erin.Messages, m => m.GetGroupChatId() == chatId).GetGroupMembers());
        Assert.Equal([dave.Jid, erin.Jid], f.Repository.GetChatPartners(chatId).Select(p => p.Uid).Order());

        f.Events.GetEvent<LeaveGroupRequested>().Publish(new LeaveGroupRequestedArgs(chatId));
        var left = Peer.Next(dave.Messages, m => m.GetGroupChatId() == chatId && !m.GetGroupMembers().Contains(ChatFixture.Alice));
        Assert.Equal([dave.Jid, erin.Jid], left.GetGroupMembers().Order());
        Assert.True(f.Repository.GetChat(chatId).IsReadOnly);
    }

    [Fact]
    public async Task GroupChat_Received_CreatesChat_ControlFromNonMemberIgnored_RemovalClosesWindow()
    {
        f.EnsureConnected();
        using var dave = f.Peer("dave");
        using var frank = f.Peer("frank");
        var chatId = Guid.NewGuid().ToString();
        void Group(Message m, params string[] members)
        {
            m.SetGroupMembers(members);
            m.SetChatId(chatId);
            m.SetChatName("Ops");
        }

        var received = f.Wait<NewMessageReceived, NewMessageReceivedEventArgs>(a => a.ChatId == chatId);
        dave.Send("Welcome", m => Group(m, dave.Jid, ChatFixture.Alice, "erin@localhost"));
        await received;
        Assert.Equal("Ops", f.Repository.GetChat(chatId).ChatName);
        Assert.Equal([dave.Jid, "erin@localhost"], f.Repository.GetChatPartners(chatId).Select(p => p.Uid).Order());

        // A control message from a non-member must not rewrite the membership.
        var control = new XmppMessageManager(null!).GetControlMessage();
        frank.Send(control, m => Group(m, frank.Jid, ChatFixture.Alice));
        await Task.Delay(300);
        var ping = f.Wait<NewMessageReceived, NewMessageReceivedEventArgs>(a => a.ChatId == chatId);
        dave.Send("ping", m => Group(m, dave.Jid, ChatFixture.Alice, "erin@localhost"));
        await ping;
        Assert.Equal([dave.Jid, "erin@localhost"], f.Repository.GetChatPartners(chatId).Select(p => p.Uid).Order());
        Assert.False(f.Repository.GetChat(chatId).IsReadOnly);

        var closed = f.Wait<CloseChatWindowRequested, CloseChatWindowRequestedArgs>(a => a.Id == chatId);
        dave.Send(control, m => Group(m, dave.Jid, "erin@localhost"));
        await closed;
        Assert.True(f.Repository.GetChat(chatId).IsReadOnly);
    }

    [Fact]
    public async Task CarbonOfOwnMessageFromOtherDevice_StoredWithoutCreatingChat()
    {
        f.EnsureConnected();
        using var otherDevice = f.Peer("alice", "phone");
        var copied = f.Wait<NewMessageReceived, NewMessageReceivedEventArgs>(a => a.ChatId == "gina@localhost");
        var sent = new Message("gina@localhost", "Sent from the phone");
        otherDevice.Client.SendMessage(sent);

        Assert.Equal(sent.Id, (await copied).MessageId);
        Assert.False(f.Repository.ChatExists("gina@localhost"));
        Assert.Single(f.Repository.GetChatMessages("gina@localhost"));
    }

    [Fact]
    public async Task TypingState_BothWays()
    {
        f.EnsureConnected();
        using var bob = f.Peer("bob");

        f.Events.GetEvent<SetChatStateRequested>().Publish(new SetChatStateRequestedArgs([bob.Jid], ChatState.TypingText));
        Assert.Equal(XmppChatState.Composing, Peer.Next(bob.States, s => s.Jid.GetBareJid() == ChatFixture.Alice).ChatState);

        var typing = f.Wait<ChatStateChanged, Velrovo.IXNERO.ChatBase.Abstractions.Events.Args.ChatStateChangedEventArgs>(a => a.ExternalId == bob.Jid);
        bob.Client.SetChatState(ChatFixture.Alice, XmppChatState.Composing);
        Assert.Equal(ChatState.TypingText, (await typing).State);
    }

    [Fact]
    public void Archive_MessagesSentWhileOffline_FetchedOnceAfterConnect()
    {
        f.EnsureConnected();

        var stored = f.Repository.GetChatMessages("erin@localhost").Cast<ChatMessageDataHolder>().ToList();
        Assert.All(stored, m => Assert.True(m.IsMam));
        Assert.Equal(f.OfflineIds, stored.Select(m => m.XmppId));
    }

    [Fact]
    public async Task UnreadCount_ResetOnOpen_DeleteChatRemovesIt()
    {
        f.EnsureConnected();
        using var frank = f.Peer("frank");
        var firstArrived = f.Wait<NewMessageReceived, NewMessageReceivedEventArgs>(a => a.ChatId == frank.Jid);
        frank.Send("one");
        await firstArrived;
        var secondArrived = f.Wait<NewMessageReceived, NewMessageReceivedEventArgs>(a => a.ChatId == frank.Jid);
        frank.Send("two");
        await secondArrived;
        Assert.Equal(2, f.Repository.GetChat(frank.Jid).UnreadMessageCount);

        var unread = f.Wait<UnreadMessageSet, int>();
        f.Events.GetEvent<ChatWindowOpened>().Publish(new ChatWindowOpenedArgs(frank.Jid));
        Assert.Equal(0, await unread);
        Assert.Equal(0, f.Repository.GetChat(frank.Jid).UnreadMessageCount);

        f.Events.GetEvent<DeleteChatRequested>().Publish(new DeleteChatRequestedArgs(frank.Jid));
        Assert.DoesNotContain(f.Repository.GetAllChats(), c => c.ChatId == frank.Jid);
        Assert.Empty(f.Repository.GetChatMessages(frank.Jid));
    }
}
