/*
 * Defines the top-level contract of a SIP engine: its lifecycle (CanStart, Start, Stop,
 * IsRunning), accounts created, found and destroyed by object, numeric id or URI, conference
 * control, audio devices and levels, media players, recorders and video previews. It also fetches
 * the client log in three steps: initiate, read parts by index, then end.
 */
using System;
using System.Collections.Generic;

namespace Velrovo.UniConnect.Pjsip.Common;

public interface ISip
{
    bool HasCamera { get; }
    bool CodecG729Enabled { get; set; }
    bool SipMessageTraceEnabled { get; set; }
    bool SipLogEnabled { get; set; }
    int Platform { get; }

    /// <summary>
    /// Parameters come as an untyped string-to-object map, so the interface itself enforces no key
    /// names or value types.
    /// </summary>
    ISipAccount CreateAccount(Dictionary<string, object> accountParams, int timeOutMs);
    /// <summary>
    /// These three overloads match the two FindAccount lookups, so an account can be removed by
    /// object, Id or IdUri.
    /// </summary>
    void DestroyAccount(ISipAccount account);
    void DestroyAccount(int accountId);
    void DestroyAccount(string accountUri);
    ISipAccount FindAccount(int accountId);
    ISipAccount FindAccount(string accountUri);
    bool IsRunning { get; }
    bool UseNoVad { get; set; }
    void Start(string userAgentString, uint consoleLogLevel);
    void Stop();

    bool CanStart();
    bool SetCodecPriority(string codecName, int priority);
    bool IsConferenceActive { get; }
    /// <summary>
    /// The account passed in hosts the conference; calls are then added or removed one at a time
    /// with JoinConference and LeaveConference.
    /// </summary>
    bool StartConference(ISipAccount confAccount);
    bool StopConference();
    void JoinConference(ISipCall call);
    void LeaveConference(ISipCall call);
    event EventHandler AudioDevicesChanged;
    ISipAudioDeviceManager AudioDeviceManager { get; }
    void SetPlaybackAudioLevel(float level);
    void SetCaptureAudioLevel(float level);
    void SetMicrophoneMuted(bool mute);
    /// <summary>
    /// Callers use the returned int to index GetClientLogPart calls, then call EndGetClientLog.
    /// </summary>
    int InitiateGetClientLog();
    byte[] GetClientLogPart(int part);
    void EndGetClientLog();

    void CheckThread();

    /// <summary>
    /// The default values (null, false, false) are compiled into each call site, so changing them
    /// needs callers rebuilt.
    /// </summary>
    ISipAudioPlayer CreatePlayer(string audioFile, ISipCall call = null, bool loop = false,
        bool extraAudioDevice = false);

    ISipAudioRecorder CreateRecorder(string fileName);

    ISipVideoPreview CreateVideoPreview(int deviceId);
    event EventHandler<SipConnectionStateEventArgs> ConnectionStateChanged;
}
