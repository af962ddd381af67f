using System.Collections.Generic;
using System.Linq;
using Velrovo.UniConnect.Pjsip.Citrix.Proto;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Citrix
{
    /// <summary>
    /// The remote stack's device list as its last AudioDeviceNotification gave it; choices are
    /// sent to the remote side, which answers with a fresh notification.
    /// </summary>
    public class RemoteAudioDeviceManager : CitrixRemoteObject, ISipAudioDeviceManager
    {
        private readonly object thisLock = new object();
        private List<PjsipAudioDevice> audioDevices = new List<PjsipAudioDevice>();
        private AudioDeviceNotification last = new AudioDeviceNotification();

        public IEnumerable<PjsipAudioDevice> AudioDevices { get { lock (thisLock) return audioDevices; } }
        public IEnumerable<PjsipAudioDevice> MicrophoneDevices => AudioDevices.Where(d => d.IsInputDevice).ToList();
        public IEnumerable<PjsipAudioDevice> SpeakerDevices => AudioDevices.Where(d => d.IsOutputDevice).ToList();

        public PjsipAudioDevice SystemDefaultCaptureDevice => Find(last.SystemDefaultCaptureDeviceId);
        public PjsipAudioDevice SystemDefaultSpeakerDevice => Find(last.SystemDefaultPlaybackDeviceId);
        public PjsipAudioDevice SystemDefaultExtraSpeakerDevice => Find(last.SystemDefaultPlaybackDeviceId);

        public PjsipAudioDevice DefaultMicrophoneDevice
        {
            get => Find(last.DefaultCaptureDeviceId);
            set => SendDefaults(value.PjsipDeviceId, last.DefaultPlaybackDeviceId, last.EcTailLength, last.EcOptions);
        }

        public PjsipAudioDevice DefaultSpeakerDevice
        {
            get => Find(last.DefaultPlaybackDeviceId);
            set => SendDefaults(last.DefaultCaptureDeviceId, value.PjsipDeviceId, last.EcTailLength, last.EcOptions);
        }

        public PjsipAudioDevice DefaultExtraSpeakerDevice
        {
            get => Find(last.DefaultExtraPlaybackDeviceId);
            set => SendAction(new CitrixMessage { AudioDeviceSetExtraPlaybackDeviceAction = new AudioDeviceSetExtraPlaybackDeviceAction { ObjectId = ObjectId, DeviceId = value.PjsipDeviceId } });
        }

        public int EcTailLength
        {
            get => last.EcTailLength;
            set => SendDefaults(last.DefaultCaptureDeviceId, last.DefaultPlaybackDeviceId, value, last.EcOptions);
        }

        public EcOption EcOptions
        {
            get => (EcOption)last.EcOptions;
            set => SendDefaults(last.DefaultCaptureDeviceId, last.DefaultPlaybackDeviceId, last.EcTailLength, (int)value);
        }

        /// <summary>
        /// The remote side pushes an AudioDeviceNotification whenever its devices change, so there
        /// is nothing to ask for here.
        /// </summary>
        public void RefreshList()
        {
        }

        internal void RefreshList(AudioDeviceNotification notification)
        {
            lock (thisLock)
            {
                audioDevices = notification.AudioDevices
                    .Select(d => new PjsipAudioDevice(d.DeviceId, d.Name, d.IsInput, d.IsOutput, d.IsAvailable))
                    .ToList();
                last = notification;
            }
        }

        private PjsipAudioDevice Find(int deviceId) => AudioDevices.FirstOrDefault(d => d.PjsipDeviceId == deviceId);

        private void SendDefaults(int captureId, int playbackId, int ecTail, int ecOptions) =>
            SendAction(new CitrixMessage
            {
                AudioDeviceDefaultChangedAction = new AudioDeviceDefaultChangedAction
                {
                    ObjectId = ObjectId,
                    CaptureDeviceId = captureId,
                    PlaybackDeviceId = playbackId,
                    EcTailLength = ecTail,
                    EcOptions = ecOptions,
                }
            });
    }
}
