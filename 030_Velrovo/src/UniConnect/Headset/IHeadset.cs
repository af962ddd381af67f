namespace Velrovo.UniConnect.Headset;

/// <summary>
/// Represents a headset interface that allows control over headset functionalities
/// such as call handling and mute control.
/// </summary>
public interface IHeadset : IDisposable
{
    string Name { get; }

    /// <summary>
    /// Call ids are opaque objects; the same id must be passed later to accept or terminate that
    /// call.
    /// </summary>
    void AddIncomingCall(object callId);
    void AddOutgoingCall(object callId);
    void AcceptIncomingCall(object callId);
    void TerminateCall(object callId);
    void TerminateAllCalls();
    /// <summary>
    /// Mutes only the microphone; call state is unchanged.
    /// </summary>
    void SetMicrophoneMuted(bool mute);
    void Suspend(bool suspend);
}
