/*
 * Disposable recorder; Start takes the call to record, Stop ends recording.
 */
using System;

namespace Velrovo.UniConnect.Pjsip.Common;

public interface ISipAudioRecorder : IDisposable
{
    void Start(ISipCall call);
    void Stop();
}
