using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Citrix.Proto;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Citrix
{
    /// <summary>
    /// A recorder in the remote stack; it records the given call on the remote side.
    /// </summary>
    public class RemoteAudioRecorder : CitrixRemoteObject, ISipAudioRecorder
    {
        private bool disposed;

        public void Start(ISipCall call) =>
            Send(new CitrixMessage { AudioRecorderStartAction = new AudioRecorderStartAction { ObjectId = ObjectId, CallId = call.Id } });

        public void Stop() =>
            Send(new CitrixMessage { AudioRecorderStopAction = new AudioRecorderStopAction { ObjectId = ObjectId } });

        private void Send(CitrixMessage msg)
        {
            CheckValid();
            Ack ack = CitrixChannel.SendMessage<Ack>(msg, msg.InnerCase.ToString(), 5000);
            if (!CitrixChannel.IsAckOk(ack))
            {
                Log.Error($"Remote {msg.InnerCase} failed: objectId={ObjectId}; message=\"{ack?.StatusMessage}\"; status={ack?.StatusCode};", tag: LogTag.SipManager);
            }
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            Send(new CitrixMessage { AudioRecorderDisposeAction = new AudioRecorderDisposeAction { ObjectId = ObjectId } });
        }
    }
}
