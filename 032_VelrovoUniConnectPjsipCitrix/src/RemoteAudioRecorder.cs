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
            SendAction(new CitrixMessage { AudioRecorderStartAction = new AudioRecorderStartAction { ObjectId = ObjectId, CallId = call.Id } });

        public void Stop() =>
            SendAction(new CitrixMessage { AudioRecorderStopAction = new AudioRecorderStopAction { ObjectId = ObjectId } });

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            SendAction(new CitrixMessage { AudioRecorderDisposeAction = new AudioRecorderDisposeAction { ObjectId = ObjectId } });
        }
    }
}
