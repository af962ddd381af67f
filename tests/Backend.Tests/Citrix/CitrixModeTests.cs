using System.Reflection;
using CitrixPeer;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Citrix;
using Velrovo.UniConnect.Pjsip;
using Velrovo.UniConnect.Pjsip.Common;
using Xunit;
using CitrixSip = Velrovo.UniConnect.Pjsip.Citrix.Sip;

namespace Backend.Tests.Citrix;

/// <summary>
/// Citrix mode: the client's remote engine over the virtual channel stand-in, with the stand-in
/// peer (the engine on the user's device) on 127.0.0.1. Shares the "SIP" collection because SIP
/// chooses one engine per process.
/// </summary>
[Collection("SIP")]
public class CitrixModeTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private static Dictionary<string, object> Params() => new()
    {
        [AccountConfigParamName.Username] = "alice", [AccountConfigParamName.Realm] = "127.0.0.1", [AccountConfigParamName.Host] = "127.0.0.1",
        [AccountConfigParamName.Password] = "secret", [AccountConfigParamName.Transport] = "udp",
    };

    private static void Until(Func<bool> condition, Func<string> state = null)
    {
        for (var end = DateTime.Now + Wait; !condition(); Thread.Sleep(20))
            Assert.True(DateTime.Now < end, "timed out " + state?.Invoke());
    }

    /// <summary>Points the channel at the peer, lets SIP choose and start the remote engine, and undoes it all afterwards.</summary>
    private static async Task InRemoteMode(RemoteEngine peer, Func<Task> body)
    {
        Environment.SetEnvironmentVariable(VirtualChannel.PortSetting, peer.Port.ToString());
        try
        {
            SIP.Create(suppressCitrix: false, isCti: false);
            Assert.Equal(RuntimeMode.Remote, SIP.RuntimeMode);
            SIP.Start(false);
            await body();
        }
        finally
        {
            if (SIP.IsRunning) SIP.Stop();
            // Undoes SIP.Create: the engine is a singleton, so its handlers would pile up.
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
            CitrixSip.Instance.ConnectionStateChanged -= typeof(SIP).GetMethod("Isip_ConnectionStateChanged", hidden)!.CreateDelegate<EventHandler<SipConnectionStateEventArgs>>();
            CitrixSip.Instance.AudioDevicesChanged -= typeof(SIP).GetMethod("OnAudioDevicesChanged", hidden)!.CreateDelegate<EventHandler>();
            typeof(SIP).GetField("isip", hidden)!.SetValue(null, null);
            Environment.SetEnvironmentVariable(VirtualChannel.PortSetting, null);
        }
    }

    [Fact]
    public async Task RemoteStackStartsAndAnIncomingCallIsAnnouncedAndAnswered()
    {
        using var peer = new RemoteEngine();
        await InRemoteMode(peer, async () =>
        {
            Assert.True(SIP.IsRunning);
            Assert.True(peer.StackRunning);
            Assert.Equal("Stand-in microphone", SIP.AudioDeviceManager.DefaultMicrophoneDevice.Name);

            var account = SIP.CreateAccount(Params(), 5000);
            Assert.Equal("sip:alice@127.0.0.1", account.IdUri);
            Assert.Same(account, SIP.FindAccount(account.Id));
            Until(() => account.IsConnected);

            var incoming = new TaskCompletionSource<IncomingCallEventArgs>();
            account.IncomingCall += (s, e) => incoming.TrySetResult(e);
            int callId = peer.AnnounceIncomingCall(account.Id, "200", "Bob Müller", "crown-4711");
            var e = await incoming.Task.WaitAsync(Wait);
            Assert.Equal(("Bob Müller", "200", "crown-4711"), (e.DisplayName, e.DisplayNumber, e.CrownCallId));

            var call = account.GetCall(e.PjsipCallId);
            Assert.True(call.IsRinging);
            var established = new TaskCompletionSource<CallStateEventArgs>();
            call.Established += (s, a) => established.TrySetResult(a);
            call.AnswerAudio();
            await established.Task.WaitAsync(Wait);
            Assert.True(call.IsEstablished);
            Assert.True(peer.Calls[callId].Established);

            var terminated = new TaskCompletionSource<CallStateEventArgs>();
            call.Terminated += (s, a) => terminated.TrySetResult(a);
            peer.RemoteHangup(callId);
            Assert.Equal(CallState.Terminated, (await terminated.Task.WaitAsync(Wait)).CallState);
            Assert.Equal(0, account.GetCallCount());
        });
    }

    [Fact]
    public async Task BusyCalleeEndsOutgoingCallAsBusy()
    {
        using var peer = new RemoteEngine();
        await InRemoteMode(peer, async () =>
        {
            var account = SIP.CreateAccount(Params(), 5000);
            Until(() => account.IsConnected);
            var call = account.MakeCall("486", false);
            Assert.Equal(CallState.OutgoingInit, call.CallState);
            var early = new TaskCompletionSource<CallStateEventArgs>();
            var terminated = new TaskCompletionSource<CallStateEventArgs>();
            call.Early += (s, a) => early.TrySetResult(a);
            call.Terminated += (s, a) => terminated.TrySetResult(a);
            call.Dial();
            await early.Task.WaitAsync(Wait);
            Assert.Throws<InvalidOperationException>(() => call.AnswerAudio());

            peer.RemoteHangup(call.Id, 486);
            Assert.Equal(CallState.Busy, (await terminated.Task.WaitAsync(Wait)).CallState);
            Assert.Equal(CallState.Busy, call.CallState);
            Assert.Null(account.GetCall(call.Id));
        });
    }

    [Fact]
    public async Task BrokenChannelIsRebuiltAndItsRemoteObjectsDropped()
    {
        using var peer = new RemoteEngine();
        await InRemoteMode(peer, async () =>
        {
            var states = new List<bool>();
            ItemEventHandler<bool> onState = (s, e) => { lock (states) states.Add(e.Item); };
            SIP.SipConnectionStateChanged += onState;
            try
            {
                var account = SIP.CreateAccount(Params(), 5000);
                peer.DropClient();
                Until(() => { lock (states) return states.SequenceEqual([false, true]); }, () => string.Join(",", states));
                Assert.Null(SIP.FindAccount(account.Id));
                Assert.True(peer.StackRunning);
                Assert.NotNull(SIP.CreateAccount(Params(), 5000));
            }
            finally
            {
                SIP.SipConnectionStateChanged -= onState;
            }
            await Task.CompletedTask;
        });
    }

    [Fact]
    public async Task DeviceChoiceAndPlayerGoToTheRemoteStack()
    {
        using var peer = new RemoteEngine();
        await InRemoteMode(peer, async () =>
        {
            var changed = new TaskCompletionSource<object>();
            EventHandler onChanged = (s, e) => changed.TrySetResult(s);
            SIP.AudioDevicesChanged += onChanged;
            try
            {
                var adm = SIP.AudioDeviceManager;
                var headset = adm.SpeakerDevices.Single(d => d.Name == "Stand-in headset");
                adm.DefaultSpeakerDevice = headset;
                Assert.Same(adm, await changed.Task.WaitAsync(Wait));
                Assert.Equal(headset, adm.DefaultSpeakerDevice);
            }
            finally
            {
                SIP.AudioDevicesChanged -= onChanged;
            }

            using var player = SIP.Factory.CreatePlayer(Path.Combine("sounds", "ring.wav"), loop: true);
            player.Play();
            Assert.True(player.IsPlaying);
            Assert.Equal(("ring.wav", true, true), peer.Players.Values.Single());
        });
    }

    [Fact]
    public void WithoutSessionOrWithOlderPeerCitrixIsNotChosen()
    {
        Environment.SetEnvironmentVariable(VirtualChannel.PortSetting, null);
        Assert.False(CitrixSip.Instance.CanStart());

        using var peer = new RemoteEngine { ProtocolVersion = 1 };
        Environment.SetEnvironmentVariable(VirtualChannel.PortSetting, peer.Port.ToString());
        try
        {
            Assert.Throws<InvalidOperationException>(() => CitrixSip.Instance.CanStart());
        }
        finally
        {
            Environment.SetEnvironmentVariable(VirtualChannel.PortSetting, null);
        }
    }
}
