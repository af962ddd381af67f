using System;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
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
            if (Send(new CitrixMessage { AudioPlayerPlayAction = new AudioPlayerPlayAction { ObjectId = ObjectId } }))
                IsPlaying = true;
        }

        public void Stop()
        {
            if (Send(new CitrixMessage { AudioPlayerStopAction = new AudioPlayerStopAction { ObjectId = ObjectId } }))
                IsPlaying = false;
        }

        internal bool Send(CitrixMessage msg)
        {
            CheckValid();
            Ack ack = CitrixChannel.SendMessage<Ack>(msg, msg.InnerCase.ToString(), 5000);
            if (CitrixChannel.IsAckOk(ack))
                return true;
            Log.Error($"Remote {msg.InnerCase} failed: objectId={ObjectId}; message=\"{ack?.StatusMessage}\"; status={ack?.StatusCode};", tag: LogTag.SipManager);
            return false;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            IsPlaying = false;
            Send(new CitrixMessage { AudioPlayerDisposeAction = new AudioPlayerDisposeAction { ObjectId = ObjectId } });
        }
    }
}
