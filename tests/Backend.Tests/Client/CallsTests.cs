using System.Collections.Concurrent;
using System.Net;
using System.Xml.Linq;
using Backend.Tests.Chat;
using Backend.Tests.Connectors;
using Backend.Tests.Crown;
using Backend.Tests.Sip;
using BackendContactService;
using CloudServices;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.ChatBase;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;
using Velrovo.IXNERO.ChatBase.Protocol.Events;
using Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Data;
using Velrovo.IXNERO.Events;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Pjsip;
using Velrovo.UniConnect.SearchEngine;
using Xunit;
using static Backend.Tests.Sip.Sipp;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Backend.Tests.Client;

/// <summary>
/// Calls, contacts, chat and connectors of a logged-in identity, as the windows use them.
/// </summary>
[Collection("Client")]
public class CallsTests(CrownTrust trust) : IDisposable
{
    /// <summary>The search engines a test's settings enabled go with it.</summary>
    public void Dispose() => SearchManager.Instance.UnloadEngines();

    /// <summary>Answers calls from the client; re-INVITEs (hold) and REFER (forward) are taken, BYE ends.</summary>
    private static readonly string Callee = $"""
        <recv request="INVITE"/>
        {Send("SIP/2.0 180 Ringing", Tagged)}
        {Answer("[last_To:]")}
        <label id="loop"/>
        <recv request="INVITE" optional="true" next="reinvite"/>
        <recv request="REFER" optional="true" next="refer"/>
        <recv request="BYE"/>
        {Then(Send("SIP/2.0 200 OK", Plain), "end")}
        <label id="reinvite"/>
        {Answer("[last_To:]", "loop")}
        <label id="refer"/>
        {Then(Send("SIP/2.0 202 Accepted", Plain, Sip.Sipp.Contact), "loop")}
        """;

    private const string Caller = "0895550001";

    private static string ToAnna(string method, int cseq, string to, string branch = "[branch]", params string[] more) => Send(
        $"{method} sip:anna@127.0.0.1;transport=tcp SIP/2.0",
        new[] { $"Via: SIP/2.0/TCP [local_ip]:[local_port];branch={branch}", $"From: \"Otto Normal\" <sip:{Caller}@127.0.0.1>;tag=otto{cseq / 3}", to,
            "Call-ID: [call_id]", $"CSeq: {cseq} {method}", "Max-Forwards: 70" }.Concat(more).ToArray());

    /// <summary>
    /// Some seconds after the registration the caller rings; once answered it hangs up. Then it
    /// rings again and gives up (CANCEL) before an answer.
    /// </summary>
    private static readonly string CallsAnna = $"""
        <pause milliseconds="3000"/>
        {ToAnna("INVITE", 1, "To: <sip:anna@127.0.0.1>", "[branch]", "Contact: <sip:otto@[local_ip]:[local_port];transport=tcp>", Sdp)}
        <recv response="100" optional="true"/>
        <recv response="180"/>
        <recv response="200"/>
        {ToAnna("ACK", 1, "[last_To:]")}
        <pause milliseconds="300"/>
        {ToAnna("BYE", 2, "[last_To:]")}
        <recv response="200"/>
        <pause milliseconds="300"/>
        {ToAnna("INVITE", 3, "To: <sip:anna@127.0.0.1>", "z9hG4bK-missed-[pid]", "Contact: <sip:otto@[local_ip]:[local_port];transport=tcp>", Sdp)}
        <recv response="100" optional="true"/>
        <recv response="180"/>
        <pause milliseconds="500"/>
        {ToAnna("CANCEL", 3, "To: <sip:anna@127.0.0.1>", "z9hG4bK-missed-[pid]")}
        <recv response="200"/>
        <recv response="487"/>
        {ToAnna("ACK", 3, "[last_To:]", "z9hG4bK-missed-[pid]")}
        <pause milliseconds="1000"/>
        """;

    private static void Until(Func<bool> condition, string what, int seconds = 15) => Assert.True(Wait.For(condition, seconds), "timed out: " + what);

    private static PhoneCall SingleCall(Identity identity)
    {
        Until(() => identity.PhoneCalls.Count == 1, "one call");
        return (PhoneCall)identity.PhoneCalls.Single();
    }

    /// <summary>A contact in the Outlook stand-in (shared by the process) for the time of a test.</summary>
    private sealed class OutlookContact : IDisposable
    {
        private readonly Outlook.ContactItem item = (Outlook.ContactItem)new Outlook.Application().CreateItem(Outlook.OlItemType.olContactItem);

        public OutlookContact(string first, string last, string number)
        {
            (item.FirstName, item.LastName, item.BusinessTelephoneNumber) = (first, last, number);
            item.Save();
        }

        public void Dispose() => item.Delete();
    }

    [Fact]
    public void Outgoing_call_reaches_sipp_sends_dtmf_is_hung_up_and_lands_in_the_call_history()
    {
        using var s = ClientSession.LoggedIn(trust, sippOnInvite: Callee);
        var identity = s.Identity;
        Assert.True(identity.InitiateCall("0221 / 98 76-54"));
        var call = SingleCall(identity);
        Until(() => call.IsEstablished, "established");
        Assert.Contains("INVITE sip:0221987654@127.0.0.1", s.Sipp.Trace);
        identity.DialDtmf("7");
        Until(() => s.Sipp.Trace.Contains("Signal=7"), "DTMF");
        identity.HangupAllCalls();
        Until(() => identity.PhoneCalls.Count == 0 && s.Sipp.Trace.Contains("BYE sip:"), "hung up");
        Until(() => identity.CallHistory.GetEntriesForContact(["0221987654"]).Any(e => !e.IsIncoming && !e.IsMissed), "history entry");
    }

    [Fact]
    public void Incoming_call_rings_with_the_resolved_caller_is_answered_and_a_cancelled_one_is_stored_as_missed()
    {
        using var otto = new OutlookContact("Otto", "Normal", "+49 89 5550001");
        using var cloud = new CloudStandIn("""{"oauth":{"refreshTokens":["rt-cockpit"],"codes":[],"accessTokens":[]},"cockpit":[{"numbers":["+49301234567"],"vorname":"Anna","nachname":"Berg","firma":"Berg GmbH"}]}""");
        var tone = Path.Combine(Path.GetTempPath(), "ring-" + Guid.NewGuid() + ".wav");
        File.WriteAllBytes(tone, SipCallTests.Wave(8000));
        using var s = ClientSession.Started(trust, sippAfterRegister: CallsAnna, settings: new Dictionary<string, string>
        {
            ["SearchUseOutlook"] = "true", ["CustomRingrone"] = tone, ["NVRequestUrl"] = cloud.Url + "/cockpit", ["NVTenantId"] = "t1",
            ["NVClientId"] = "cockpit-app", ["NVScope"] = "api://cockpit/.default", ["NVRefreshToken"] = "rt-cockpit",
        });
        var identity = s.NewIdentity();
        var incoming = new BlockingCollection<IPhoneCall>();
        var sounds = new ConcurrentQueue<string>();
        identity.IncomingCall += (_, e) => incoming.Add(e.Item);
        Sounds.Instance.SoundStarted += (_, e) => sounds.Enqueue("started " + e.Item);
        Sounds.Instance.SoundStopped += (_, _) => sounds.Enqueue("stopped");
        Assert.True(s.Login(identity, ClientSession.Password));
        // Looked up at once, as a callto start dials then, before Cockpit's first token is there.
        Assert.Equal("Berg GmbH", SearchManager.Instance.ResolveNumber("030 1234567", "callto", new Contact()).CompanyName);

        Assert.True(incoming.TryTake(out var call, 15000), "no incoming call");
        Assert.True(call.IsRinging);
        Assert.Equal(("Otto Normal", Caller), (call.RemotePerson.DisplayName, call.RemoteNumber));
        Until(() => sounds.Contains("started " + tone), "ring tone started");
        var established = new ManualResetEventSlim();
        call.Established += (_, _) => established.Set();
        call.Answer();
        Assert.True(established.Wait(10000));
        Until(() => sounds.Last() == "stopped", "ring tone stopped");
        Until(() => !identity.PhoneCalls.Contains(call), "ended by the caller");

        Assert.True(incoming.TryTake(out var missed, 15000), "no second call");
        Until(() => !identity.PhoneCalls.Contains(missed), "cancelled");
        Until(() => identity.CallHistory.GetEntriesForContact([Caller]).Count(e => e.IsIncoming) == 2, "two incoming entries");
        Assert.Single(identity.CallHistory.GetEntriesForContact([Caller]), e => e.IsMissed);
        File.Delete(tone);
    }

    [Fact]
    public void Two_calls_are_held_forwarded_merged_into_a_conference_and_hung_up()
    {
        using var s = ClientSession.LoggedIn(trust, sippOnInvite: Callee);
        var identity = s.Identity;
        Assert.True(identity.InitiateCall("201"));
        var first = SingleCall(identity);
        Until(() => first.IsEstablished, "first established");
        // Each re-INVITE is through once sipp has its ACK.
        int Acks() => s.Sipp.Trace.Split("\nACK sip:").Length - 1;
        first.SetHold(true);
        Until(() => first.IsOnHold && s.Sipp.Trace.Contains("a=sendonly") && Acks() == 2, "on hold");
        first.SetHold(false);
        Until(() => !first.IsOnHold && Acks() == 3, "resumed");
        first.Forward("300");
        Until(() => s.Sipp.Trace.Contains("Refer-To: <sip:300@127.0.0.1;transport=tcp>") && s.Sipp.Trace.Contains("202 Accepted"), "forwarded");

        Assert.True(identity.InitiateCall("202"));
        Until(() => identity.PhoneCalls.Count(c => c.IsEstablished) == 2, "second established");
        Until(() => first.IsOnHold, "first held by the second");
        identity.MergeCalls();
        Assert.True(identity.HasConference);
        Until(() => !first.IsOnHold, "first back from hold");
        identity.StopConference();
        Assert.False(identity.HasConference);
        identity.StartConference();
        Assert.True(identity.HasConference);

        // The conference ends with its calls, so the next caller isn't refused.
        identity.HangupAllCalls();
        Until(() => identity.PhoneCalls.Count == 0 && !identity.HasActiveCalls && !identity.HasConference, "all hung up");
    }

    [Fact]
    public void Cti_call_is_placed_through_the_phone_system_server_and_shows_as_the_active_call()
    {
        LocalEngine.Forget();
        try
        {
            using var s = ClientSession.LoggedIn(trust, settings: new Dictionary<string, string> { ["CTIAllowed"] = "true", ["CTIMode"] = "true" });
            var identity = s.Identity;
            Assert.Equal(RuntimeMode.Cti, SIP.RuntimeMode);
            var active = new BlockingCollection<Call>();
            identity.ActiveCallManager.ActiveCall += (_, e) => { if (e.Item != null) active.Add(e.Item); };

            Assert.True(identity.InitiateCall("203"));
            var call = SingleCall(identity);
            Assert.True(active.TryTake(out var shown, 15000), "no active call");
            Assert.Equal((call.CrownCallId, "203"), (shown.CallId, shown.CalleeNumber));
            Assert.Contains(1L, shown.CallerPersons);

            identity.HangupAllCalls();
            Until(() => identity.PhoneCalls.Count == 0, "ended through the server");
        }
        finally
        {
            LocalEngine.Forget();
        }
    }

    [Fact]
    public void A_colleagues_ringing_call_offered_for_pickup_is_taken_over()
    {
        using var s = ClientSession.LoggedIn(trust);
        var identity = s.Identity;
        var ben = s.Crown.State.FindUser("ben");
        identity.PresenceService.AddIdsForMonitoring([3]);
        var ringing = s.Crown.State.Command("initiateCall", new XElement("p", new XElement("targetNumber", "203")), ben).Element("callId")!.Value;
        Until(() => identity.CanTakeoverCall, "takeover offered");

        identity.TakeoverCall();
        Assert.False(identity.CanTakeoverCall);
        Until(() => ActiveCall(s, ringing) is { } c && c.Element("status")!.Value == "Connected" && c.Element("calleePersons")!.Value == "1", "taken over");
    }

    private static XElement ActiveCall(ClientSession s, string callId)
    {
        var list = s.Crown.State.ObjectList(new XElement("p", new XElement("activeCalls")), s.Crown.State.FindUser("anna"), TimeSpan.Zero, default).Result;
        return list.Descendants("call").FirstOrDefault(c => c.Element("callId")?.Value == callId);
    }

    [Fact]
    public void A_call_reminder_is_kept_for_a_person_and_shown_on_the_contact_until_removed()
    {
        using var s = ClientSession.LoggedIn(trust);
        var identity = s.Identity;
        Contact Carla() => SearchManager.Instance.Search("carla", resultType: typeof(Contact)).OfType<Contact>().SingleOrDefault(c => c.CrownId == 3);
        Until(() => Carla() != null, "team loaded");

        identity.SetCallReminder(3);
        Assert.True(identity.HasCallReminder(3));
        Assert.False(identity.HasCallReminder(2));
        Assert.True(Carla().IsCallReminderSet);
        identity.RemoveCallReminder(3);
        Assert.False(identity.HasCallReminder(3));
        Assert.False(Carla().IsCallReminderSet);
    }

    [Fact]
    public void Names_and_numbers_are_found_through_the_outlook_backend_and_team_engines_as_contacts()
    {
        using var ottilie = new OutlookContact("Ottilie", "Quast", "+49 221 5550777");
        var contacts = Path.Combine(Path.GetTempPath(), "contacts-" + Guid.NewGuid() + ".json");
        File.WriteAllText(contacts, """[{"id":"1","externalId":"","origin":"Local","firstName":"Bruno","lastName":"Zabel","phone":"+49 40 5550888","customer":"Zabel KG"}]""");
        using var backend = new BackendContactServer(contacts);
        backend.Start();
        RootStore.Trust(backend.Authority);
        var proxy = HttpClient.DefaultProxy;
        HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{backend.Port}", true);
        try
        {
            using var s = ClientSession.LoggedIn(trust, settings: new Dictionary<string, string>
            {
                ["SearchUseOutlook"] = "true", ["SearchUseBackend"] = "true", ["BackendUrl"] = $"http://127.0.0.1:{backend.Port}/", ["BackendId"] = "anna",
            });
            IEnumerable<Contact> Find(string text) => SearchManager.Instance.Search(text, resultType: typeof(Contact)).Cast<Contact>();
            Until(() => Find("quast").Any() && Find("zabel").Any() && Find("kraus").Any(), "all engines found their contact");

            Assert.Equal(("Ottilie Quast", "+49 221 5550777"), Find("ottilie quast").Select(c => (c.DisplayName, c.DisplayLine2)).Single());
            Assert.Equal(("Bruno Zabel", "+49 40 5550888"), Find("bruno").Select(c => (c.DisplayName, c.DisplayLine2)).Single());
            var ben = Find("ben kraus").Single();
            Assert.Equal(("Ben Kraus", "202", 2L, nameof(Velrovo.IXNERO.BusinessLayer.SearchEngine.TeamViewResolver)), (ben.DisplayName, ben.DisplayLine2, ben.CrownId, ben.SearchEngineName));

            var byNumber = Assert.IsType<Contact>(SearchManager.Instance.ResolveNumber("202", "c-1", new Contact()));
            Assert.Equal(("Ben Kraus", 2L), (byNumber.DisplayName, byNumber.CrownId));
            Assert.Equal("Ottilie Quast", ((Contact)SearchManager.Instance.ResolveNumber("0221 5550777", "c-2", new Contact())).DisplayName);

            // "Add to Outlook" on a call-history entry's contact.
            s.Identity.CreateOutlookContact(new Contact { FirstName = "Rita", LastName = "Roth", CompanyName = "Roth AG", PhoneNumber = "+49 30 5550999" });
            Until(() => Find("rita roth").Any(c => c.DisplayLine2 == "+49 30 5550999"), "contact created in Outlook");
            new Outlook.Application().GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts).Items.OfType<Outlook.ContactItem>().Single(c => c.LastName == "Roth").Delete();
        }
        finally
        {
            HttpClient.DefaultProxy = proxy;
            RootStore.Trust(backend.Authority, false);
            File.Delete(contacts);
        }
    }

    [Fact]
    public void A_record_opens_by_its_tag_a_chat_opens_and_the_screen_sharing_link_reaches_the_contacts_chat_core()
    {
        using var cloud = new CloudStandIn("""{"oauth":{"refreshTokens":["rt-zoom"],"codes":[],"accessTokens":["at-static"]},"zoom":{"meetings":[]}}""");
        using var s = ClientSession.LoggedIn(trust, settings: new Dictionary<string, string>
        {
            ["UseZoom"] = "true", ["ZoomClientId"] = "zoom-app", ["ZoomClientSecret"] = "secret", ["ZoomRefreshToken"] = "rt-zoom",
        });
        var identity = s.Identity;

        identity.OpenCrm("<crm>: https://crm.example.test/record/17");
        identity.OpenCrm("<Zoho>: https://zoho.example.test/contacts/4");
        identity.OpenCrm("<Mobimed>: file:///etc/passwd");
        Until(() => cloud.Opened.Contains("https://crm.example.test/record/17") && cloud.Opened.Contains("https://zoho.example.test/contacts/4"), "records opened");
        Assert.DoesNotContain(cloud.Opened, o => o.StartsWith("file:"));

        // Ben's own chat core, as his client runs it.
        var events = new EventAggregator();
        var invitations = new BlockingCollection<ChatSessionInvitationEventArgs>();
        var messages = new BlockingCollection<MessageReceivedByProtocolEventArgs>();
        events.GetEvent<ZoomInvitationByProtocol>().Subscribe(invitations.Add);
        events.GetEvent<MessageReceivedByProtocol>().Subscribe(messages.Add);
        using var benChat = new XmppProtocol(new ChatRepository(Path.Combine(s.Prosody.Folder, "ben.db"), new DataCrypt()), events);
        benChat.Connect(new XmppProtocolConnectParameter(ProsodyServer.Host, s.Prosody.Port, "ben", ProsodyServer.Password, "desk", false));

        var opened = new BlockingCollection<string>();
        var client = CoreBootstrapper.Container!.GetInstance<IEventAggregator>();
        client.GetEvent<OpenChatWindowRequested>().Subscribe(a => opened.Add(a.Id));
        identity.OpenChat("ben@localhost");
        Assert.True(opened.TryTake(out var chat, 5000));
        Assert.Equal("ben@localhost", chat);
        // The first message to a colleague who never wrote, as the chat window sends it.
        client.GetEvent<SendNewMessage>().Publish(new SendNewMessageEventArgs("Hallo Ben", chat, [chat], "Ben Kraus"));
        Assert.True(messages.TryTake(out var message, 5000), "no message");
        Assert.Equal("Hallo Ben", message.Message.Body);
        Assert.Equal(ScreenSharingType.Zoom, identity.ScreenSharingMode);
        Assert.True(identity.EnvironmentManager.CanInviteScreenSharing("ben@localhost"));

        // A click while the meeting service's poll is pending is dropped, as the user would click again.
        ChatSessionInvitationEventArgs invitation = null;
        Until(() => { identity.InviteToScreenSharingSession("ben@localhost"); return invitations.TryTake(out invitation, 1000); }, "invitation");
        Assert.Equal(("anna@localhost", ChatInvitationState.Requested), (invitation.Id, invitation.InvitationState));
        Assert.Equal(cloud.JoinUrl, invitation.Url);
    }

    /// <summary>
    /// The outside services' stand-in with a test's own data, reached through the default proxies,
    /// with a stand-in browser recording the addresses handed to the shell.
    /// </summary>
    private sealed class CloudStandIn : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("zoomcloud").FullName;
        private readonly CloudServer server;
        private readonly IWebProxy webProxy = WebRequest.DefaultWebProxy, httpProxy = HttpClient.DefaultProxy;
        private readonly string path = Environment.GetEnvironmentVariable("PATH");

        public CloudStandIn(string data)
        {
            File.WriteAllText(Path.Combine(folder, "data.json"), data);
            server = new CloudServer(Path.Combine(folder, "data.json"));
            server.Start();
            WebRequest.DefaultWebProxy = HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{server.Port}", true);
            RootStore.Trust(server.Authority);
            File.WriteAllText(Path.Combine(folder, "xdg-open"), $"#!/bin/sh\necho \"$1\" >> '{folder}/opened.txt'\n");
            File.SetUnixFileMode(Path.Combine(folder, "xdg-open"), (UnixFileMode)0b111_101_101);
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
        }

        public string Url => $"http://127.0.0.1:{server.Port}";

        public string[] Opened => File.Exists(Path.Combine(folder, "opened.txt")) ? File.ReadAllLines(Path.Combine(folder, "opened.txt")) : [];

        /// <summary>The join address of the newest meeting.</summary>
        public string JoinUrl
        {
            get
            {
                using var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new("Bearer", "at-static");
                var meetings = System.Text.Json.Nodes.JsonNode.Parse(client.GetStringAsync("https://zoom.us/v2/users/me/meetings").Result)!["meetings"]!.AsArray();
                return (string)meetings.Last()!["join_url"];
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", path);
            WebRequest.DefaultWebProxy = webProxy;
            HttpClient.DefaultProxy = httpProxy;
            RootStore.Trust(server.Authority, false);
            server.Dispose();
            Directory.Delete(folder, true);
        }
    }
}
