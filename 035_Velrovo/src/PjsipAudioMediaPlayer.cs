using pjsua2;
using System;

namespace Velrovo.UniConnect.Pjsip.Windows;

// Subclass of AudioMediaPlayer that allows us to subscribe to EofReached
internal class PjsipAudioMediaPlayer : AudioMediaPlayer
{
    public event EventHandler? EofReached;

    /// <summary>
    /// Called by PJSIP when the file reaches its end; raised on the media thread.
    /// </summary>
    public override void onEof2()
    {
        OnEofReached(EventArgs.Empty);
    }

    protected virtual void OnEofReached(EventArgs e)
    {
        EofReached?.Invoke(this, e);
    }
}
