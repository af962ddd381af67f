/*
 * Records a call's audio to a file. The constructor creates the pjsua2 recorder for fileName at
 * once, Start connects the call's audio media to it and remembers the call, and Stop disconnects
 * that same call's media.
 */
using pjsua2;
using System;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Windows;

public class PjsipAudioRecorder : ISipAudioRecorder, IDisposable
{
    private readonly AudioMediaRecorder audioMediaRecorder;
    private PjsipCall? call;

    public PjsipAudioRecorder(string fileName)
    {
        Sip.Instance.CheckThread();
        audioMediaRecorder = new();
        audioMediaRecorder.createRecorder(fileName);
    }

    public void Start(ISipCall call)
    {
        try
        {
            Sip.Instance.CheckThread();
            this.call = (PjsipCall)call;

            this.call.FindAudioMedia().startTransmit(audioMediaRecorder);
        }
        catch (Exception ex)
        {
            // Failures are logged and not rethrown, so callers get no signal that recording did
            // not start.
            Log.Error($"Failed to record call: callId={call?.Id}", null, Tag.PoorCode, null, ex);
        }
    }

    public void Stop()
    {
        try
        {
            Sip.Instance.CheckThread();
            // Before any Start, call is null; the resulting exception is caught and logged like
            // any other stop failure.
            call.FindAudioMedia().stopTransmit(audioMediaRecorder);
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to stop recording call: callId={call?.Id}", null, Tag.PoorCode, null, ex);
        }
    }

    private bool disposedValue;

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                Log.Debug("Disposing PjsipAudioRecorder.", tag: Tag.Disposal);
                Sip.Instance.CheckThread();
                audioMediaRecorder.Dispose();
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
    }
}
