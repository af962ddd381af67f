/*
 * A disposable audio source with Play, Stop and an EofReached notification.
 */
using System;

namespace Velrovo.UniConnect.Pjsip.Common;

public interface ISipAudioPlayer : IDisposable
{
    event EventHandler EofReached;
    bool IsPlaying { get; }

    string SoundLocation { get; }
    void Play();
    void Stop();
}
