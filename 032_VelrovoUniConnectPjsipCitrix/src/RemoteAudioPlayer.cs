using System;
using Velrovo.UniConnect.Pjsip.Citrix.Proto;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Citrix
{
    /// <summary>
    /// A player in the remote stack; play, stop and dispose are sent to it by its object id.
    /// </summary>
    public class RemoteAudioPlayer : CitrixRemoteObject, ISipAudioPlayer
    {
        private bool disposed;

        public event EventHandler EofReached;

        public bool IsPlaying { get; private set; }

        public string SoundLocation { get; internal set; } = "";

        public void Play()
        {
            if (SendAction(new CitrixMessage { AudioPlayerPlayAction = new AudioPlayerPlayAction { ObjectId = ObjectId } }))
                IsPlaying = true;
        }

        public void Stop()
        {
            if (SendAction(new CitrixMessage { AudioPlayerStopAction = new AudioPlayerStopAction { ObjectId = ObjectId } }))
                IsPlaying = false;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            IsPlaying = false;
            SendAction(new CitrixMessage { AudioPlayerDisposeAction = new AudioPlayerDisposeAction { ObjectId = ObjectId } });
        }
    }
}
