// Stand-in for the remote side of the Citrix virtual channel: the engine on the user's device that
// runs the SIP stack for the client in the Citrix session. It listens on 127.0.0.1, speaks the
// framing of the VirtualChannel stand-in on the channel "MFME", keeps the state of its stack,
// accounts, calls, devices, players and recorders, answers each action from that state and sends
// the notifications the stack would send. It has no SIP server behind it: a registration follows
// SetRegistrationAction, and the far end of a call is driven by AnnounceIncomingCall, RemoteAnswer
// and RemoteHangup.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Google.Protobuf;
using Velrovo.UniConnect.Citrix;
using Velrovo.UniConnect.Pjsip.Citrix.Proto;

namespace CitrixPeer;

public class RemoteEngine : IDisposable
{
    public const string ChannelName = "MFME";
    private const int RegistrarDelayMs = 50;

    public class Account
    {
        public int Id;
        public string Username, Realm, Host, Password, Transport;
        public bool Registered;
    }

    public class Call
    {
        public int Id, AccountId;
        public string Number, Name;
        public bool Incoming, Ringing, Established, Hold;
        public readonly StringBuilder Dtmf = new();
    }

    private readonly TcpListener listener;
    private readonly object stateLock = new();
    private readonly object writeLock = new();
    private readonly ConcurrentDictionary<ulong, TaskCompletionSource<CitrixMessage>> pending = new();
    private readonly BlockingCollection<(CitrixMessage Msg, int DelayMs)> notifications = new();
    private readonly List<(CitrixMessage, int)> afterAnswer = new();
    private readonly StringBuilder log = new();
    private NetworkStream client;
    private long lastId;
    private int lastObjectId;
    private bool running;
    private int deviceManagerId, captureId = 1, playbackId = 2, extraId = -1, ecTail = 200, ecOptions;
    private byte[] logTransfer = [];

    public Dictionary<int, Account> Accounts { get; } = new();
    public Dictionary<int, Call> Calls { get; } = new();
    public Dictionary<int, (string File, bool Loop, bool Playing)> Players { get; } = new();
    public Dictionary<int, (int CallId, bool Recording)> Recorders { get; } = new();
    public bool StackRunning => running;

    /// <summary>Protocol version the engine reports in its welcome answer.</summary>
    public int ProtocolVersion { get; set; } = 2;

    public RemoteEngine(int port = 0)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(AcceptLoop) { IsBackground = true, Name = "CitrixPeer accept" }.Start();
        new Thread(NotifyLoop) { IsBackground = true, Name = "CitrixPeer notify" }.Start();
    }

    public int Port { get; }

    #region Far end of calls
    /// <summary>A call arrives for the account; returns its id once the client has acknowledged it.</summary>
    public int AnnounceIncomingCall(int accountId, string number, string name, string crownCallId)
    {
        Call call;
        lock (stateLock)
        {
            if (!Accounts.TryGetValue(accountId, out var acc) || !acc.Registered)
                throw new InvalidOperationException($"Account {accountId} is not registered.");
            call = new Call { Id = NextObjectId(), AccountId = accountId, Number = number, Name = name, Incoming = true, Ringing = true };
            Calls[call.Id] = call;
        }
        var ack = SendCommand(new CitrixMessage
        {
            IncomingCallNotification = new IncomingCallNotification
            {
                AccountId = accountId, CallId = call.Id, CrownCallId = crownCallId, DisplayName = name, DisplayNumber = number
            }
        })?.Ack;
        if (ack?.StatusCode != Ack.Types.StatusCode.Success)
            throw new InvalidOperationException($"Client refused the incoming call: {ack?.StatusMessage}");
        return call.Id;
    }

    /// <summary>The callee of an outgoing call picks up.</summary>
    public void RemoteAnswer(int callId)
    {
        Call call = FindCall(callId);
        lock (stateLock)
        {
            if (call.Incoming || call.Established)
                throw new InvalidOperationException($"Call {callId} is not ringing at the far end.");
            call.Ringing = false;
            call.Established = true;
        }
        Notify(new CitrixMessage { ConfirmedCallNotification = new ConfirmedCallNotification { AccountId = call.AccountId, CallId = callId } });
        Notify(MediaState(call, 200));
    }

    /// <summary>The far end hangs up (sipStatus 0) or refuses the call with a SIP status such as 486.</summary>
    public void RemoteHangup(int callId, int sipStatus = 0)
    {
        Call call = FindCall(callId);
        lock (stateLock)
            Calls.Remove(callId);
        Notify(new CitrixMessage { TerminatedCallNotification = new TerminatedCallNotification { AccountId = call.AccountId, CallId = callId, Reason = sipStatus } });
    }

    private Call FindCall(int callId)
    {
        lock (stateLock)
            return Calls.TryGetValue(callId, out var c) ? c : throw new InvalidOperationException($"No call {callId}.");
    }
    #endregion

    #region Channel
    /// <summary>Cuts the channel, as when the Citrix session to the device breaks.</summary>
    public void DropClient() => client?.Socket.Close();

    private void AcceptLoop()
    {
        try
        {
            while (true)
            {
                var tcp = listener.AcceptTcpClient();
                tcp.NoDelay = true;
                new Thread(() => Serve(tcp)) { IsBackground = true, Name = "CitrixPeer client" }.Start();
            }
        }
        catch (Exception) when (disposed)
        {
        }
    }

    private void Serve(TcpClient tcp)
    {
        using (tcp)
        {
            var s = tcp.GetStream();
            try
            {
                var open = VirtualChannel.ReadFrame(s);
                if (open is not { kind: VirtualChannel.KindOpen } || Encoding.UTF8.GetString(open.Value.data) != ChannelName)
                    return;
                Write(s, VirtualChannel.KindOpen, 0, new CitrixMessage());
                client = s;
                while (VirtualChannel.ReadFrame(s) is { } f)
                {
                    var msg = CitrixMessage.Parser.ParseFrom(f.data);
                    if (f.kind == VirtualChannel.KindAnswer)
                    {
                        if (pending.TryRemove(f.id, out var tcs))
                            tcs.TrySetResult(msg);
                        continue;
                    }
                    var answer = Handle(msg);
                    Write(s, VirtualChannel.KindAnswer, f.id, answer);
                    lock (stateLock)
                    {
                        afterAnswer.ForEach(notifications.Add);
                        afterAnswer.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                Append($"channel closed: {ex.Message}");
            }
            finally
            {
                if (client == s)
                    client = null;
            }
        }
    }

    private void Write(NetworkStream s, byte kind, ulong id, CitrixMessage msg)
    {
        lock (writeLock)
            VirtualChannel.WriteFrame(s, kind, id, msg.ToByteArray());
    }

    /// <summary>Sends a command to the client and waits for its answer.</summary>
    private CitrixMessage SendCommand(CitrixMessage msg)
    {
        var s = client ?? throw new InvalidOperationException("No client on the channel.");
        ulong id = (ulong)Interlocked.Increment(ref lastId);
        var tcs = new TaskCompletionSource<CitrixMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
        pending[id] = tcs;
        Write(s, VirtualChannel.KindCommand, id, msg);
        if (!tcs.Task.Wait(5000))
        {
            pending.TryRemove(id, out _);
            throw new TimeoutException($"Client did not answer {msg.InnerCase}.");
        }
        return tcs.Task.Result;
    }

    /// <summary>
    /// Notifications go out in order, one at a time; those an action causes only after its answer,
    /// and delayMs later, as a registrar's answer would come.
    /// </summary>
    private void Notify(CitrixMessage msg, int delayMs = 0)
    {
        if (Monitor.IsEntered(stateLock) && handling)
            afterAnswer.Add((msg, delayMs));
        else
            notifications.Add((msg, delayMs));
    }

    private void NotifyLoop()
    {
        foreach (var (msg, delayMs) in notifications.GetConsumingEnumerable())
        {
            try
            {
                Thread.Sleep(delayMs);
                SendCommand(msg);
            }
            catch (Exception ex)
            {
                Append($"notification {msg.InnerCase} failed: {ex.Message}");
            }
        }
    }
    #endregion

    #region Actions
    private static Ack Ok() => new() { StatusCode = Ack.Types.StatusCode.Success };
    private static Ack Failed(string why) => new() { StatusCode = Ack.Types.StatusCode.Failed, ErrorCode = 1, StatusMessage = why };
    private static CitrixMessage Reply(Ack ack) => new() { Ack = ack };
    private static CitrixMessage ObjectId(Ack ack, int id) => new() { ObjectIdResponse = new ObjectIdResponse { Ack = ack, ObjectId = id } };
    private int NextObjectId() => ++lastObjectId;

    private void Append(string line)
    {
        lock (log)
            log.AppendLine($"{DateTime.Now:HH:mm:ss.fff} {line}");
    }

    private CitrixMessage StackStatus(Ack ack) => new()
    {
        SipStackStatusAnswer = new SipStackStatusAnswer { Ack = ack, Status = running ? SipStackStatusAnswer.Types.SipStatus.Running : SipStackStatusAnswer.Types.SipStatus.Stopped }
    };

    private AudioDeviceNotification Devices() => new()
    {
        ObjectId = deviceManagerId,
        AudioDevices =
        {
            new AudioDevice { DeviceId = 1, Name = "Stand-in microphone", IsInput = true, IsAvailable = true },
            new AudioDevice { DeviceId = 2, Name = "Stand-in speaker", IsOutput = true, IsAvailable = true },
            new AudioDevice { DeviceId = 3, Name = "Stand-in headset", IsInput = true, IsOutput = true, IsAvailable = true },
        },
        DefaultCaptureDeviceId = captureId,
        DefaultPlaybackDeviceId = playbackId,
        DefaultExtraPlaybackDeviceId = extraId,
        SystemDefaultCaptureDeviceId = 1,
        SystemDefaultPlaybackDeviceId = 2,
        EcTailLength = ecTail,
        EcOptions = ecOptions,
    };

    private static CitrixMessage MediaState(Call call, int sipStatus) => new()
    {
        CallMediaStateNotification = new CallMediaStateNotification
        {
            AccountId = call.AccountId, CallId = call.Id, CodecName = "PCMU", MediaState = call.Established ? 1 : 0,
            SipStatus = sipStatus, DisplayName = call.Name ?? "", DisplayNumber = call.Number ?? ""
        }
    };

    private CitrixMessage RegState(Account acc) => new()
    {
        AccountRegStateChangedNotification = new AccountRegStateChangedNotification { AccountId = acc.Id, IsConnected = acc.Registered, StatusCode = 200 }
    };

    private bool handling;

    private CitrixMessage Handle(CitrixMessage msg)
    {
        Append($"action {msg.InnerCase}");
        lock (stateLock)
        {
            handling = true;
            try
            {
                return HandleLocked(msg);
            }
            finally
            {
                handling = false;
            }
        }
    }

    private CitrixMessage HandleLocked(CitrixMessage msg)
    {
        {
            switch (msg.InnerCase)
            {
                case CitrixMessage.InnerOneofCase.AppStartAction:
                    return new CitrixMessage
                    {
                        AppStartAnswer = new AppStartAnswer
                        {
                            Ack = Ok(), RemoteVersion = "CitrixPeer 1.0", ProtocolVersion = ProtocolVersion, RemotePlatform = AppStartAnswer.Types.Platform.Linux
                        }
                    };
                case CitrixMessage.InnerOneofCase.SipStackStatusQuery:
                    return StackStatus(Ok());
                case CitrixMessage.InnerOneofCase.SipStackStartAction:
                    running = true;
                    return StackStatus(Ok());
                case CitrixMessage.InnerOneofCase.SipStackStopAction:
                    running = false;
                    deviceManagerId = 0;
                    Accounts.Clear();
                    Calls.Clear();
                    Players.Clear();
                    Recorders.Clear();
                    return StackStatus(Ok());
            }

            if (!running)
                return FailFor(msg, "SIP stack not running");

            switch (msg.InnerCase)
            {
                case CitrixMessage.InnerOneofCase.AudioDeviceManagerCreateAction:
                    deviceManagerId = NextObjectId();
                    return new CitrixMessage { AudioDeviceManagerCreateAnswer = new AudioDeviceManagerCreateAnswer { Ack = Ok(), AudioDeviceNotification = Devices() } };
                case CitrixMessage.InnerOneofCase.AudioDeviceDefaultChangedAction:
                {
                    var a = msg.AudioDeviceDefaultChangedAction;
                    if (a.ObjectId != deviceManagerId)
                        return Reply(Failed("Unknown device manager"));
                    (captureId, playbackId, ecTail, ecOptions) = (a.CaptureDeviceId, a.PlaybackDeviceId, a.EcTailLength, a.EcOptions);
                    Notify(new CitrixMessage { AudioDeviceNotification = Devices() });
                    return Reply(Ok());
                }
                case CitrixMessage.InnerOneofCase.AudioDeviceSetExtraPlaybackDeviceAction:
                    if (msg.AudioDeviceSetExtraPlaybackDeviceAction.ObjectId != deviceManagerId)
                        return Reply(Failed("Unknown device manager"));
                    extraId = msg.AudioDeviceSetExtraPlaybackDeviceAction.DeviceId;
                    Notify(new CitrixMessage { AudioDeviceNotification = Devices() });
                    return Reply(Ok());

                case CitrixMessage.InnerOneofCase.CreateAccountAction:
                {
                    var a = msg.CreateAccountAction;
                    var acc = new Account
                    {
                        Id = NextObjectId(), Username = a.Username, Realm = a.Realm, Host = a.Host, Password = a.Password, Transport = a.Transport, Registered = true
                    };
                    Accounts[acc.Id] = acc;
                    Notify(RegState(acc), RegistrarDelayMs);
                    return new CitrixMessage
                    {
                        CreateAccountAnswer = new CreateAccountAnswer { ObjectIdResponse = new ObjectIdResponse { Ack = Ok(), ObjectId = acc.Id }, IdUri = $"sip:{a.Username}@{a.Realm}" }
                    };
                }
                case CitrixMessage.InnerOneofCase.DeleteAccountAction:
                    if (!Accounts.Remove(msg.DeleteAccountAction.AccountId))
                        return Reply(Failed("Unknown account"));
                    foreach (var id in Calls.Values.Where(c => c.AccountId == msg.DeleteAccountAction.AccountId).Select(c => c.Id).ToList())
                        Calls.Remove(id);
                    return Reply(Ok());
                case CitrixMessage.InnerOneofCase.SetRegistrationAction:
                {
                    if (!Accounts.TryGetValue(msg.SetRegistrationAction.AccountId, out var acc))
                        return Reply(Failed("Unknown account"));
                    acc.Registered = msg.SetRegistrationAction.Register;
                    Notify(RegState(acc), RegistrarDelayMs);
                    return Reply(Ok());
                }
                case CitrixMessage.InnerOneofCase.UpdateAccountPasswordAction:
                {
                    if (!Accounts.TryGetValue(msg.UpdateAccountPasswordAction.AccountId, out var acc))
                        return Reply(Failed("Unknown account"));
                    acc.Password = msg.UpdateAccountPasswordAction.Password;
                    Notify(RegState(acc), RegistrarDelayMs);
                    return Reply(Ok());
                }

                case CitrixMessage.InnerOneofCase.MakeCallAction:
                {
                    var a = msg.MakeCallAction;
                    if (!Accounts.TryGetValue(a.AccountId, out var acc) || !acc.Registered)
                        return ObjectId(Failed("Account not registered"), -1);
                    var call = new Call { Id = NextObjectId(), AccountId = a.AccountId, Number = a.PhoneNumber };
                    Calls[call.Id] = call;
                    return ObjectId(Ok(), call.Id);
                }
                case CitrixMessage.InnerOneofCase.DialAction:
                    return CallAction(msg.DialAction.CallId, c => !c.Incoming && !c.Ringing && !c.Established, c =>
                    {
                        c.Ringing = true;
                        Notify(new CitrixMessage { EarlyCallNotification = new EarlyCallNotification { AccountId = c.AccountId, CallId = c.Id, RouteName = "" } });
                        Notify(MediaState(c, 180));
                    });
                case CitrixMessage.InnerOneofCase.AnswerAudioAction:
                    return CallAction(msg.AnswerAudioAction.CallId, c => c.Incoming && c.Ringing, c =>
                    {
                        c.Ringing = false;
                        c.Established = true;
                        Notify(new CitrixMessage { ConfirmedCallNotification = new ConfirmedCallNotification { AccountId = c.AccountId, CallId = c.Id } });
                        Notify(MediaState(c, 200));
                    });
                case CitrixMessage.InnerOneofCase.HangUpAction:
                    return CallAction(msg.HangUpAction.CallId, c => true, c => Calls.Remove(c.Id));
                case CitrixMessage.InnerOneofCase.DialDtmfAction:
                    return CallAction(msg.DialDtmfAction.CallId, c => c.Established, c => c.Dtmf.Append(msg.DialDtmfAction.Digit));
                case CitrixMessage.InnerOneofCase.CallHoldAction:
                {
                    var a = msg.CallHoldAction;
                    return CallAction(a.CallId, c => c.Established, c =>
                    {
                        var held = new List<Call> { c };
                        c.Hold = a.Hold;
                        if (!a.Hold && a.AutoHoldOthers)
                            foreach (var other in Calls.Values.Where(o => o != c && o.AccountId == c.AccountId && o.Established && !o.Hold))
                            {
                                other.Hold = true;
                                held.Add(other);
                            }
                        foreach (var h in held)
                            Notify(new CitrixMessage { HoldStateChangedNotification = new HoldStateChangedNotification { AccountId = h.AccountId, CallId = h.Id, IsHold = h.Hold } });
                    });
                }
                case CitrixMessage.InnerOneofCase.CallMuteMicrophoneAction:
                    return CallAction(msg.CallMuteMicrophoneAction.CallId, c => true, c => { });
                case CitrixMessage.InnerOneofCase.CallMuteSpeakerAction:
                    return CallAction(msg.CallMuteSpeakerAction.CallId, c => true, c => { });
                case CitrixMessage.InnerOneofCase.CallMergeAction:
                    return CallAction(msg.CallMergeAction.CallId, c => c.Established, c => { });
                case CitrixMessage.InnerOneofCase.ForwardAction:
                    return CallAction(msg.ForwardAction.CallId, c => true, c =>
                    {
                        Calls.Remove(c.Id);
                        Notify(new CitrixMessage { TerminatedCallNotification = new TerminatedCallNotification { AccountId = c.AccountId, CallId = c.Id } });
                    });
                case CitrixMessage.InnerOneofCase.MosUpdateAction:
                {
                    if (!Calls.TryGetValue(msg.MosUpdateAction.CallId, out var c))
                        return Reply(Failed("Unknown call"));
                    // No media runs here, so the quality is the best a stream can report.
                    return new CitrixMessage { MosUpdateAnswer = new MosUpdateAnswer { AccountId = c.AccountId, CallId = c.Id, TxMos = 4.5f, RxMos = 4.5f, AverageMos = 4.5f } };
                }

                case CitrixMessage.InnerOneofCase.AudioPlayerCreateAction:
                {
                    var a = msg.AudioPlayerCreateAction;
                    if (a.CallId != -1 && !Calls.ContainsKey(a.CallId))
                        return ObjectId(Failed("Unknown call"), -1);
                    int id = NextObjectId();
                    Players[id] = (a.FileName, a.Loop, false);
                    return ObjectId(Ok(), id);
                }
                case CitrixMessage.InnerOneofCase.AudioPlayerPlayAction:
                    return PlayerAction(msg.AudioPlayerPlayAction.ObjectId, p => p with { Playing = true });
                case CitrixMessage.InnerOneofCase.AudioPlayerStopAction:
                    return PlayerAction(msg.AudioPlayerStopAction.ObjectId, p => p with { Playing = false });
                case CitrixMessage.InnerOneofCase.AudioPlayerDisposeAction:
                    return Reply(Players.Remove(msg.AudioPlayerDisposeAction.ObjectId) ? Ok() : Failed("Unknown player"));
                case CitrixMessage.InnerOneofCase.AudioRecorderCreateAction:
                {
                    int id = NextObjectId();
                    Recorders[id] = (-1, false);
                    return ObjectId(Ok(), id);
                }
                case CitrixMessage.InnerOneofCase.AudioRecorderStartAction:
                {
                    var a = msg.AudioRecorderStartAction;
                    if (!Recorders.ContainsKey(a.ObjectId) || !Calls.ContainsKey(a.CallId))
                        return Reply(Failed("Unknown recorder or call"));
                    Recorders[a.ObjectId] = (a.CallId, true);
                    return Reply(Ok());
                }
                case CitrixMessage.InnerOneofCase.AudioRecorderStopAction:
                {
                    if (!Recorders.TryGetValue(msg.AudioRecorderStopAction.ObjectId, out var r))
                        return Reply(Failed("Unknown recorder"));
                    Recorders[msg.AudioRecorderStopAction.ObjectId] = (r.CallId, false);
                    return Reply(Ok());
                }
                case CitrixMessage.InnerOneofCase.AudioRecorderDisposeAction:
                    return Reply(Recorders.Remove(msg.AudioRecorderDisposeAction.ObjectId) ? Ok() : Failed("Unknown recorder"));

                case CitrixMessage.InnerOneofCase.SipStackCodecPrioAction:
                case CitrixMessage.InnerOneofCase.PlaybackLevelAction:
                case CitrixMessage.InnerOneofCase.CaptureLevelAction:
                case CitrixMessage.InnerOneofCase.MuteMicrophoneAction:
                case CitrixMessage.InnerOneofCase.StopConferenceAction:
                    return Reply(Ok());
                case CitrixMessage.InnerOneofCase.StartConferenceAction:
                    return Reply(msg.StartConferenceAction.AccountIds.All(Accounts.ContainsKey) ? Ok() : Failed("Unknown account"));
                case CitrixMessage.InnerOneofCase.JoinConferenceAction:
                    return CallAction(msg.JoinConferenceAction.CallId, c => c.Established, c => { });
                case CitrixMessage.InnerOneofCase.LeaveConferenceAction:
                    return CallAction(msg.LeaveConferenceAction.CallId, c => true, c => { });

                case CitrixMessage.InnerOneofCase.AppStartLogTransferAction:
                    lock (log)
                        logTransfer = Encoding.UTF8.GetBytes(log.ToString());
                    return new CitrixMessage { AppStartLogTransferAnswer = new AppStartLogTransferAnswer { Ack = Ok(), Count = (logTransfer.Length + 1023) / 1024 } };
                case CitrixMessage.InnerOneofCase.AppTransferLogPartAction:
                {
                    int start = msg.AppTransferLogPartAction.Index * 1024;
                    if (start < 0 || start >= logTransfer.Length)
                        return new CitrixMessage { AppTransferLogPartAnswer = new AppTransferLogPartAnswer { Ack = Failed("No such log part") } };
                    var part = logTransfer.AsSpan(start, Math.Min(1024, logTransfer.Length - start)).ToArray();
                    return new CitrixMessage { AppTransferLogPartAnswer = new AppTransferLogPartAnswer { Ack = Ok(), Log = ByteString.CopyFrom(part) } };
                }
                case CitrixMessage.InnerOneofCase.AppStopLogTransferAction:
                    logTransfer = [];
                    return Reply(Ok());
            }
            return Reply(Failed("Unknown command"));
        }
    }

    private CitrixMessage FailFor(CitrixMessage msg, string why) => msg.InnerCase switch
    {
        CitrixMessage.InnerOneofCase.CreateAccountAction => new CitrixMessage { CreateAccountAnswer = new CreateAccountAnswer { ObjectIdResponse = new ObjectIdResponse { Ack = Failed(why) } } },
        CitrixMessage.InnerOneofCase.AudioDeviceManagerCreateAction => new CitrixMessage { AudioDeviceManagerCreateAnswer = new AudioDeviceManagerCreateAnswer { Ack = Failed(why) } },
        CitrixMessage.InnerOneofCase.MakeCallAction or CitrixMessage.InnerOneofCase.AudioPlayerCreateAction or CitrixMessage.InnerOneofCase.AudioRecorderCreateAction => ObjectId(Failed(why), -1),
        CitrixMessage.InnerOneofCase.AppStartLogTransferAction => new CitrixMessage { AppStartLogTransferAnswer = new AppStartLogTransferAnswer { Ack = Failed(why) } },
        CitrixMessage.InnerOneofCase.AppTransferLogPartAction => new CitrixMessage { AppTransferLogPartAnswer = new AppTransferLogPartAnswer { Ack = Failed(why) } },
        _ => Reply(Failed(why)),
    };

    private CitrixMessage CallAction(int callId, Func<Call, bool> allowed, Action<Call> act)
    {
        if (!Calls.TryGetValue(callId, out var call))
            return Reply(Failed("Unknown call"));
        if (!allowed(call))
            return Reply(Failed("Not allowed in the call's state"));
        act(call);
        return Reply(Ok());
    }

    private CitrixMessage PlayerAction(int id, Func<(string File, bool Loop, bool Playing), (string, bool, bool)> change)
    {
        if (!Players.TryGetValue(id, out var p))
            return Reply(Failed("Unknown player"));
        Players[id] = change(p);
        return Reply(Ok());
    }
    #endregion

    private volatile bool disposed;

    public void Dispose()
    {
        disposed = true;
        listener.Stop();
        notifications.CompleteAdding();
        client?.Close();
    }
}
