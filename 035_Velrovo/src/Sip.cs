using pjsua2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Windows;

/// <summary>
/// The local SIP engine over the pjsua2 stack; one per process. Accounts, calls, devices and media
/// objects of this engine all use its Endpoint.
/// </summary>
public class Sip : ISip
{
    private static readonly Lazy<Sip> instance = new(() => new Sip());
    public static Sip Instance => instance.Value;

    private Sip()
    { }

    private readonly object thisLock = new();
    private readonly List<PjsipAccount> accounts = [];
    private readonly HashSet<PjsipAudioPlayer> players = [];
    private readonly HashSet<PjsipCall> conferenceCalls = [];
    private PjsipAudioDeviceManager audioDeviceManager;
    private string userAgent = "";
    private bool codecG729Enabled;
    private float playbackLevel = 1f;
    private float captureLevel = 1f;

    public Endpoint Endpoint { get; private set; }

    public SipHeader GetUserAgentHeader() => new() { hName = "User-Agent", hValue = userAgent };

    public bool HasCamera => Endpoint?.vidDevManager().getDevCount() > 0;

    public bool CodecG729Enabled
    {
        get => codecG729Enabled;
        set
        {
            codecG729Enabled = value;
            if (IsRunning) SetCodecPriority("G729/8000", value ? 128 : 0);
        }
    }

    public bool SipMessageTraceEnabled { get; set; }
    public bool SipLogEnabled { get; set; }
    public bool UseNoVad { get; set; }
    public bool IsRunning { get; private set; }
    public int Platform => (int)Environment.OSVersion.Platform;

    public ISipAudioDeviceManager AudioDeviceManager => audioDeviceManager;

    public event EventHandler AudioDevicesChanged;
    public event EventHandler<SipConnectionStateEventArgs> ConnectionStateChanged;

    /// <summary>
    /// True once the SIP library could be created.
    /// </summary>
    public bool CanStart()
    {
        try
        {
            if (Endpoint == null)
            {
                var endpoint = new Endpoint();
                endpoint.libCreate();
                Endpoint = endpoint;
            }
            return true;
        }
        catch (Exception ex)
        {
            Log.Error("SIP library could not be created.", null, Tag.Pjsip, null, ex);
            return false;
        }
    }

    public void CheckThread()
    {
        var endpoint = Endpoint ?? throw new InvalidOperationException("The SIP library is not created.");
        if (!endpoint.libIsThreadRegistered())
        {
            endpoint.libRegisterThread(Thread.CurrentThread.Name ?? $"thread{Environment.CurrentManagedThreadId}");
        }
    }

    public void Start(string userAgentString, uint consoleLogLevel)
    {
        lock (thisLock)
        {
            if (IsRunning || !CanStart())
            {
                return;
            }
            CheckThread();
            userAgent = userAgentString;
            var epConfig = new EpConfig();
            epConfig.uaConfig.userAgent = userAgentString;
            epConfig.logConfig.consoleLevel = consoleLogLevel;
            epConfig.logConfig.msgLogging = SipMessageTraceEnabled;
            epConfig.medConfig.noVad = UseNoVad;
            Endpoint.libInit(epConfig);
            // Port 0 lets the system choose a free local port for each transport.
            Endpoint.transportCreate(pjsip_transport_type_e.PJSIP_TRANSPORT_UDP, new TransportConfig());
            Endpoint.transportCreate(pjsip_transport_type_e.PJSIP_TRANSPORT_TCP, new TransportConfig());
            Endpoint.libStart();
            IsRunning = true;
            SetCodecPriority("G729/8000", codecG729Enabled ? 128 : 0);
            audioDeviceManager = new PjsipAudioDeviceManager(Endpoint.audDevManager());
            Log.Info($"SIP library started: userAgent=\"{userAgentString}\";", null, Tag.Pjsip);
        }
        AudioDevicesChanged?.Invoke(this, EventArgs.Empty);
        ConnectionStateChanged?.Invoke(this, new SipConnectionStateEventArgs(true));
    }

    public void Stop()
    {
        lock (thisLock)
        {
            if (!IsRunning)
            {
                return;
            }
            CheckThread();
            foreach (var account in accounts.ToList())
            {
                account.Dispose();
            }
            accounts.Clear();
            foreach (var player in players.ToList())
            {
                player.Dispose();
            }
            audioDeviceManager?.Dispose();
            audioDeviceManager = null;
            Endpoint.libDestroy();
            Endpoint = null;
            IsRunning = false;
            IsConferenceActive = false;
            conferenceCalls.Clear();
        }
        ConnectionStateChanged?.Invoke(this, new SipConnectionStateEventArgs(false));
    }

    /// <summary>
    /// The account registers as soon as it is created; this waits up to timeOutMs for the first
    /// answer of the registrar (none is awaited for accounts without one).
    /// </summary>
    public ISipAccount CreateAccount(Dictionary<string, object> accountParams, int timeOutMs)
    {
        CheckThread();
        var account = new PjsipAccount(accountParams[AccountConfigParamName.Username] as string, accountParams[AccountConfigParamName.Realm] as string,
            accountParams[AccountConfigParamName.Host] as string, accountParams[AccountConfigParamName.Password] as string,
            accountParams[AccountConfigParamName.Transport] as string, false);
        lock (thisLock)
        {
            accounts.Add(account);
        }

        if (timeOutMs > 0 && !string.IsNullOrEmpty(account.internalSipAccount.AccountConfig.regConfig.registrarUri))
        {
            using var answered = new ManualResetEventSlim();
            AccountStateEventHandler handler = (s, e) => answered.Set();
            account.AccountStateChanged += handler;
            answered.Wait(timeOutMs);
            account.AccountStateChanged -= handler;
        }
        return account;
    }

    public void DestroyAccount(ISipAccount account)
    {
        CheckThread();
        lock (thisLock)
        {
            if (account is not PjsipAccount pjsipAccount || !accounts.Remove(pjsipAccount))
            {
                return;
            }
        }
        Log.Info($"Destroying account: idUri=\"{account.IdUri}\";", null, Tag.Pjsip);
        ((PjsipAccount)account).Disconnect();
    }

    public void DestroyAccount(int accountId) => DestroyAccount(FindAccount(accountId));

    public void DestroyAccount(string accountUri) => DestroyAccount(FindAccount(accountUri));

    public ISipAccount FindAccount(int accountId)
    {
        lock (thisLock)
        {
            return accounts.FirstOrDefault(a => a.Id == accountId);
        }
    }

    public ISipAccount FindAccount(string accountUri)
    {
        lock (thisLock)
        {
            return accounts.FirstOrDefault(a => a.IdUri == accountUri);
        }
    }

    public bool SetCodecPriority(string codecName, int priority)
    {
        try
        {
            CheckThread();
            Endpoint.codecSetPriority(codecName, (byte)priority);
            return true;
        }
        catch (Exception ex)
        {
            Log.Error($"Setting codec priority failed: codec=\"{codecName}\"; priority={priority};", null, Tag.Pjsip, null, ex);
            return false;
        }
    }

    #region Conference

    public bool IsConferenceActive { get; private set; }

    /// <summary>
    /// Takes the held calls of the account off hold and connects all its established calls with
    /// each other.
    /// </summary>
    public bool StartConference(ISipAccount confAccount)
    {
        CheckThread();
        if (IsConferenceActive)
        {
            return false;
        }
        IsConferenceActive = true;
        var account = (PjsipAccount)confAccount;
        account.UnholdAllCalls();
        foreach (var call in account.GetCalls().Where(c => c.IsEstablished))
        {
            JoinConference(call);
        }
        return true;
    }

    public bool StopConference()
    {
        CheckThread();
        if (!IsConferenceActive)
        {
            return false;
        }
        List<PjsipCall> calls;
        lock (thisLock)
        {
            calls = [.. conferenceCalls];
        }
        foreach (var call in calls)
        {
            LeaveConference(call);
        }
        IsConferenceActive = false;
        return true;
    }

    public void JoinConference(ISipCall call)
    {
        CheckThread();
        var joining = (PjsipCall)call;
        var media = joining.FindAudioMedia();
        if (media == null)
        {
            return;
        }
        lock (thisLock)
        {
            if (!conferenceCalls.Add(joining))
            {
                return;
            }
            foreach (var other in conferenceCalls.Where(c => c != joining).Select(c => c.FindAudioMedia()).Where(m => m != null))
            {
                media.startTransmit(other);
                other.startTransmit(media);
            }
        }
    }

    public void LeaveConference(ISipCall call)
    {
        CheckThread();
        var leaving = (PjsipCall)call;
        lock (thisLock)
        {
            if (!conferenceCalls.Remove(leaving))
            {
                return;
            }
            // The conference ends with its last call.
            IsConferenceActive = conferenceCalls.Count > 0;
            var media = leaving.FindAudioMedia();
            if (media == null)
            {
                return;
            }
            foreach (var other in conferenceCalls.Select(c => c.FindAudioMedia()).Where(m => m != null))
            {
                media.stopTransmit(other);
                other.stopTransmit(media);
            }
        }
    }

    #endregion

    #region Audio

    public void SetPlaybackAudioLevel(float level)
    {
        CheckThread();
        playbackLevel = level;
        Endpoint.audDevManager().getPlaybackDevMedia().adjustRxLevel(level);
    }

    public void SetCaptureAudioLevel(float level)
    {
        CheckThread();
        captureLevel = level;
        Endpoint.audDevManager().getCaptureDevMedia().adjustTxLevel(level);
    }

    public void SetMicrophoneMuted(bool mute)
    {
        CheckThread();
        Endpoint.audDevManager().getCaptureDevMedia().adjustTxLevel(mute ? 0f : captureLevel);
    }

    internal void AddPjsipAudioPlayer(PjsipAudioPlayer player)
    {
        lock (thisLock)
        {
            players.Add(player);
        }
    }

    internal void RemovePjsipAudioPlayer(PjsipAudioPlayer player)
    {
        lock (thisLock)
        {
            players.Remove(player);
        }
    }

    /// <summary>
    /// Players are scaled by the playback level, so a ring tone keeps its loudness when the call
    /// volume changes.
    /// </summary>
    public ISipAudioPlayer CreatePlayer(string audioFile, ISipCall call = null, bool loop = false, bool extraAudioDevice = false)
    {
        CheckThread();
        return call == null
            ? new PjsipAudioPlayer(audioFile, playbackLevel, loop, extraAudioDevice)
            : new PjsipAudioPlayer(audioFile, playbackLevel, (PjsipCall)call, loop);
    }

    public ISipAudioRecorder CreateRecorder(string fileName) => new PjsipAudioRecorder(fileName);

    public ISipVideoPreview CreateVideoPreview(int deviceId) => new PjsipVideoPreview(deviceId);

    #endregion

    #region Client log

    // The local engine writes into the client's own log; there is no separate stack log to fetch.
    public int InitiateGetClientLog() => 0;

    public byte[] GetClientLogPart(int part) => null;

    public void EndGetClientLog()
    {
    }

    #endregion
}
