/*
 * Defines a disposable SIP call: read-only identity, state and quality properties, and events for
 * its lifecycle (Early, Established, ContactUpdated, Terminated). Further events cover hold,
 * audio, video, SRTP, codec, route and SDP offer changes and video window open and close. Actions
 * include answering with audio or video, dialing, DTMF, hold, merge, forward and hangup.
 */
using System;
using Velrovo.Platform.Toolbox;

namespace Velrovo.UniConnect.Pjsip.Common;

public interface ISipCall : IDisposable
{
    ISipAccount Account { get; }
    /// <summary>
    /// CallState aliases share values, so Established equals Confirmed and Terminated equals
    /// Disconnected; Ringing comes after BusyHere as 9.
    /// </summary>
    CallState CallState { get; }
    string CodecName { get; }
    string CrownCallId { get; }
    float CurrentMos { get; }
    string DisplayName { get; }
    string DisplayNumber { get; }
    int DurationSeconds { get; }
    int Id { get; }
    bool IsActive { get; }
    bool IsEstablished { get; }
    bool IsHold { get; }
    bool IsIncoming { get; }
    bool IsOutgoing { get; }
    bool IsRinging { get; }
    bool IsVideoActive { get; }
    string RouteName { get; }
    bool ExtendedFunctionsEnabled { get; }

    event ItemEventHandler<bool> AudioStateChanged;
    event ItemEventHandler<bool> CallOnHoldChanged;
    event EventHandler CodecChanged;
    event CallStateEventHandler ContactUpdated;
    event CallStateEventHandler Early;
    event CallStateEventHandler Established;
    /// <summary>
    /// These events carry no payload; handlers read CurrentMos for the value.
    /// </summary>
    event EventHandler MosAlert;
    event EventHandler MosAlertCleared;
    event EventHandler RouteNameChanged;
    event ItemEventHandler<bool> SdpOfferStateChanged;
    event ItemEventHandler<bool> SrtpStateChanged;
    event CallStateEventHandler Terminated;
    event ItemEventHandler<VideoInfoEventArgs> VideoInfoChanged;
    event ItemEventHandler<bool> VideoStateChanged;
    event EventHandler VideoWindowClosed;
    /// <summary>
    /// The opened event carries a native-sized integer, while the closed event carries none.
    /// </summary>
    event ItemEventHandler<nint> VideoWindowOpened;

    void AnswerAudio();
    void AnswerVideo();
    void Dial();
    void DialDtmf(string digit);
    void Hangup();
    void Merge();
    void MuteCamera();
    /// <summary>
    /// autoHoldOthers defaults to true at compile time in each caller.
    /// </summary>
    void SetHold(bool hold, bool autoHoldOthers = true);
    void SetSpeakerMuted(bool mute);
    void UnMuteCamera();
    void UpdateMos();
    void Forward(string targetNumber);
}
