using System.Collections.Concurrent;
using System.Reflection;
using Velrovo.UniConnect.Pjsip;
using Velrovo.UniConnect.Pjsip.Common;
using Xunit;
using static Backend.Tests.Sip.Sipp;

namespace Backend.Tests.Sip;

/// <summary>
/// Chooses the local engine the way the program does (SIP.Create without Citrix and CTI) and starts
/// it once; afterwards the choice is undone so other engines can be tried in the same process.
/// </summary>
public sealed class LocalEngine : IDisposable
{
    public LocalEngine()
    {
        Dispose();
        SIP.Create(suppressCitrix: true, isCti: false);
        Assert.Equal(RuntimeMode.Local, SIP.RuntimeMode);
        SIP.Start(false);
    }

    public void Dispose() => Forget();

    public static void Forget() => typeof(SIP).GetField("isip", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
}

[CollectionDefinition("SIP")]
public class SipCollection { }

[Collection("SIP")]
public class SipCallTests : IClassFixture<LocalEngine>
{
    /// <summary>A call from the client: 180 (with a new display name), 200, then re-INVITEs, REFER and BYE; 486 for number 486.</summary>
    static readonly string Callee = $"""
        <recv request="INVITE"><action><ereg regexp="INVITE sip:486@" search_in="msg" check_it="false" assign_to="busy"/></action></recv>
        <nop test="busy" next="busy"/>
        {Send("SIP/2.0 180 Ringing", "[last_Via:]\n[last_From:]\n" + Carol, "[last_Call-ID:]\n[last_CSeq:]", Contact)}
        <pause milliseconds="100"/>
        {Answer(Carol)}
        <label id="loop"/>
        <recv request="INVITE" optional="true" next="reinvite"/>
        <recv request="REFER" optional="true" next="refer"/>
        <recv request="BYE"/>
        {Then(Send("SIP/2.0 200 OK", Plain), "end")}
        <label id="reinvite"/>
        {Answer("[last_To:]", "loop")}
        <label id="refer"/>
        {Then(Send("SIP/2.0 202 Accepted", Plain, Contact), "loop")}
        <label id="busy"/>
        {Send("SIP/2.0 486 Busy Here", Tagged)}
        <recv request="ACK"/>
        """;

    const string Carol = "To: \"Carol\" <sip:201@127.0.0.1>;tag=[pid]SIPpTag01[call_number]";

    static string Request(string user, string method, int cseq, string to, params string[] more) => Send(
        $"{method} sip:{user}@127.0.0.1;transport=tcp SIP/2.0",
        new[] { "Via: SIP/2.0/TCP [local_ip]:[local_port];branch=[branch]", "From: \"Bob Müller\" <sip:200@127.0.0.1>;tag=[pid]SIPpTag09", to, "Call-ID: [call_id]", $"CSeq: {cseq} {method}", "Max-Forwards: 70" }.Concat(more).ToArray());

    /// <summary>After registering, the server calls the user, takes the answer, then hangs up.</summary>
    static string Caller(string user, string alertInfo) => $"""
        <pause milliseconds="300"/>
        {Request(user, "INVITE", 1, $"To: \"Sales\" <sip:{user}@127.0.0.1>", "Contact: <sip:200@[local_ip]:[local_port];transport=tcp>", "X-Crown-CallId: crown-4711", alertInfo, Sdp)}
        <recv response="100" optional="true"/>
        <recv response="180"/>
        <recv response="200"/>
        {Request(user, "ACK", 1, "[last_To:]")}
        <pause milliseconds="300"/>
        {Request(user, "BYE", 2, "[last_To:]")}
        <recv response="200"/>
        """;

    static Dictionary<string, object> Params(string user, string password) => new()
    {
        [AccountConfigParamName.Username] = user, [AccountConfigParamName.Realm] = "127.0.0.1", [AccountConfigParamName.Host] = "127.0.0.1",
        [AccountConfigParamName.Password] = password, [AccountConfigParamName.Transport] = "tcp",
    };

    static void Until(Func<bool> condition, int ms = 5000)
    {
        for (var end = DateTime.Now.AddMilliseconds(ms); !condition(); Thread.Sleep(20))
            Assert.True(DateTime.Now < end, "timed out");
    }

    /// <summary>
    /// sipp with a scenario and the user registered at it; both go at the end of the test. Each test
    /// has its own user, as a destroyed account leaves the stack only a moment later.
    /// </summary>
    sealed class Session(string user, string onInvite = "", string afterRegister = "") : IDisposable
    {
        public readonly Sipp Sipp = new(user, onInvite, afterRegister);
        public readonly ISipAccount Account = SIP.CreateAccount(Params(user, "secret"), 5000);

        public void Dispose()
        {
            SIP.DestroyAccount(Account);
            Sipp.Dispose();
        }
    }

    // CallState has several names for one value, so its text is not used.
    static string Ended(CallState state) => "terminated " + (int)state;

    static ConcurrentQueue<string> Watch(ISipCall call)
    {
        var events = new ConcurrentQueue<string>();
        call.Early += (s, e) => events.Enqueue("early");
        call.Established += (s, e) => events.Enqueue("established");
        call.Terminated += (s, e) => events.Enqueue(Ended(e.CallState));
        call.CallOnHoldChanged += (s, e) => events.Enqueue("hold " + e.Item);
        return events;
    }

    [Fact]
    public void Registers_with_digest_and_reports_a_refused_registration()
    {
        using var session = new Session("alice");
        Assert.True(session.Account.IsConnected);
        var states = new ConcurrentQueue<AccountStateEventArgs>();
        var bob = SIP.CreateAccount(Params("bob", "wrong"), 0);
        bob.AccountStateChanged += (s, e) => states.Enqueue(e);
        Until(() => !states.IsEmpty);
        Assert.False(states.First().IsConnected);
        Assert.Equal("PJSIP_SC_FORBIDDEN", states.First().StatusCode);
        Assert.Contains("Authorization: Digest username=\"alice\", realm=\"127.0.0.1\"", session.Sipp.Trace);
        SIP.DestroyAccount(bob);

        // A UDP account registers at the realm too.
        using var registrar = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 5060));
        var udp = Params("ulla", "secret");
        udp[AccountConfigParamName.Transport] = "udp";
        var ulla = SIP.CreateAccount(udp, 0);
        var register = registrar.ReceiveAsync();
        Assert.True(register.Wait(5000));
        Assert.StartsWith("REGISTER sip:127.0.0.1:5060;transport=udp", System.Text.Encoding.Latin1.GetString(register.Result.Buffer));
        SIP.DestroyAccount(ulla);
    }

    [Fact]
    public void Outgoing_call_rings_is_established_and_hung_up_and_a_busy_callee_ends_it()
    {
        using var session = new Session("anna", onInvite: Callee);
        var account = session.Account;
        var call = account.MakeCall("201", false);
        var events = Watch(call);
        call.Dial();
        Until(() => events.Contains("established"));
        Assert.Equal(["early", "established"], events);
        Assert.Equal("Carol", call.DisplayName);
        Assert.Equal("PCMU", call.CodecName);
        Assert.Equal(1, account.GetCallCount(establishedOnly: true));
        call.Hangup();
        Until(() => events.Contains(Ended(CallState.Disconnected)));
        Until(() => session.Sipp.Trace.Contains("BYE sip:"));

        var busy = account.MakeCall("486", false);
        var busyEvents = Watch(busy);
        busy.Dial();
        Until(() => busyEvents.Contains(Ended(CallState.BusyHere)));
        Assert.Equal(0, account.GetCallCount());
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Incoming_call_is_announced_answered_and_ended_by_the_remote(bool autoAnswer)
    {
        string user = autoAnswer ? "auto" : "agent";
        using var session = new Session(user, afterRegister: Caller(user, $"Alert-Info: <sip:127.0.0.1>;info=alert-{(autoAnswer ? "autoanswer" : "internal")}"));
        var account = session.Account;
        IncomingCallEventArgs incoming = null;
        ConcurrentQueue<string> events = null;
        account.IncomingCall += (s, e) =>
        {
            events = Watch(account.GetCall(e.PjsipCallId));
            incoming = e;
        };
        Until(() => incoming != null);
        Assert.Equal(("crown-4711", "Bob Müller", "200"), (incoming.CrownCallId, incoming.DisplayName, incoming.DisplayNumber));
        var call = account.GetCall(incoming.PjsipCallId);
        Assert.True(call.IsIncoming);
        if (!autoAnswer)
        {
            Assert.True(call.IsRinging);
            Thread.Sleep(200);
            Assert.DoesNotContain("established", events);
            call.AnswerAudio();
        }
        Until(() => events.Contains("established"));
        Assert.Equal("Sales", call.RouteName);
        Until(() => events.Contains(Ended(CallState.Disconnected)));
        Assert.Equal(0, account.GetCallCount());
    }

    [Fact]
    public void A_call_arriving_while_another_rings_is_declined_busy()
    {
        string second = Send("INVITE sip:bea@127.0.0.1;transport=tcp SIP/2.0", "Via: SIP/2.0/TCP [local_ip]:[local_port];branch=[branch]", "From: <sip:300@127.0.0.1>;tag=second",
            "To: <sip:bea@127.0.0.1>", "Call-ID: second-[call_id]", "CSeq: 1 INVITE", "Max-Forwards: 70", "Contact: <sip:300@[local_ip]:[local_port];transport=tcp>", Sdp);
        using var session = new Session("bea", afterRegister: $"""
            <pause milliseconds="300"/>
            {Request("bea", "INVITE", 1, "To: <sip:bea@127.0.0.1>", "Contact: <sip:200@[local_ip]:[local_port];transport=tcp>", Sdp)}
            <recv response="100" optional="true"/>
            <recv response="180"/>
            {second}
            <pause milliseconds="2000"/>
            """);
        var incoming = new ConcurrentQueue<IncomingCallEventArgs>();
        session.Account.IncomingCall += (s, e) => incoming.Enqueue(e);
        Until(() => session.Sipp.Trace.Contains("SIP/2.0 486 Busy Here"));
        Until(() => session.Account.GetCallCount() == 1);
        Assert.Single(incoming);
        Assert.True(session.Account.HasRingingCall());
    }

    [Fact]
    public void Hold_resume_dtmf_forward_and_merge()
    {
        using var session = new Session("hanna", onInvite: Callee);
        var account = session.Account;
        var first = account.MakeCall("201", false);
        var events = Watch(first);
        first.Dial();
        Until(() => events.Contains("established"));

        first.SetHold(true);
        Until(() => events.Contains("hold True"));
        first.SetHold(false);
        Until(() => events.Contains("hold False"));
        first.DialDtmf("5");
        first.Forward("300");
        Until(() => session.Sipp.Trace.Contains("SIP/2.0 202 Accepted") && session.Sipp.Trace.Contains("Signal=5"));
        Assert.Contains("Refer-To: <sip:300@127.0.0.1;transport=tcp>", session.Sipp.Trace);
        Assert.Contains("a=sendonly", session.Sipp.Trace);

        // A second call puts the first on hold; merging takes it off hold into a conference.
        var second = account.MakeCall("202", false);
        var secondEvents = Watch(second);
        second.Dial();
        Until(() => secondEvents.Contains("established") && events.Count(e => e == "hold True") == 2);
        second.Merge();
        Assert.True(SIP.IsConferenceActive);
        Until(() => events.Count(e => e == "hold False") == 2);
        Assert.False(first.IsHold);
        Assert.True(SIP.StopConference());
        first.Hangup();
        second.Hangup();
        Until(() => events.Contains(Ended(CallState.Disconnected)) && secondEvents.Contains(Ended(CallState.Disconnected)));
    }

    [Fact]
    public void Devices_are_listed_and_chosen_a_tone_plays_and_a_call_is_recorded()
    {
        var devices = SIP.AudioDeviceManager;
        Assert.Contains(devices.MicrophoneDevices, d => d.Name == "Null Capture Device");
        var speaker = devices.SpeakerDevices.Single(d => d.Name == "Null Playback Device");
        devices.DefaultSpeakerDevice = speaker;
        Assert.Equal(speaker, devices.DefaultSpeakerDevice);

        var tone = Path.GetTempFileName();
        File.WriteAllBytes(tone, Wave(8000 * 2 * 3 / 10));  // 0.3 s
        using var player = SIP.Factory.CreatePlayer(tone);
        var ended = false;
        player.EofReached += (s, e) => ended = true;
        var started = DateTime.Now;
        player.Play();
        Assert.True(player.IsPlaying);
        Until(() => ended);
        Assert.True(DateTime.Now - started >= TimeSpan.FromMilliseconds(250));
        Assert.False(player.IsPlaying);

        using var session = new Session("rec", onInvite: Callee);
        var account = session.Account;
        var call = account.MakeCall("201", false);
        var events = Watch(call);
        call.Dial();
        Until(() => events.Contains("established"));
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
        using (var recorder = SIP.Factory.CreateRecorder(file))
        {
            recorder.Start(call);
            Thread.Sleep(500);
            recorder.Stop();
        }
        var data = BitConverter.ToInt32(File.ReadAllBytes(file), 40);
        Assert.InRange(data, 16000 * 2 * 4 / 10, 16000 * 2 * 2);
        call.Hangup();
        File.Delete(tone);
        File.Delete(file);
    }

    /// <summary>A silent 8 kHz 16-bit mono WAV file with the given number of data bytes.</summary>
    internal static byte[] Wave(int bytes)
    {
        using var stream = new MemoryStream();
        using var w = new BinaryWriter(stream);
        w.Write("RIFF"u8); w.Write(36 + bytes); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
        w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(bytes); w.Write(new byte[bytes]);
        return stream.ToArray();
    }
}
