/*
 * Exposes the audio device list and its microphone and speaker subsets. It offers settable
 * defaults for microphone, speaker and extra speaker beside read-only system defaults, plus the
 * EcTailLength and EcOptions settings.
 */
using System.Collections.Generic;

namespace Velrovo.UniConnect.Pjsip.Common;

public interface ISipAudioDeviceManager
{
    IEnumerable<PjsipAudioDevice> AudioDevices { get; }
    PjsipAudioDevice DefaultMicrophoneDevice { get; set; }
    PjsipAudioDevice DefaultSpeakerDevice { get; set; }
    PjsipAudioDevice DefaultExtraSpeakerDevice { get; set; }
    IEnumerable<PjsipAudioDevice> MicrophoneDevices { get; }
    IEnumerable<PjsipAudioDevice> SpeakerDevices { get; }
    PjsipAudioDevice SystemDefaultCaptureDevice { get; }
    PjsipAudioDevice SystemDefaultSpeakerDevice { get; }
    PjsipAudioDevice SystemDefaultExtraSpeakerDevice { get; }

    int EcTailLength { get; set; }

    EcOption EcOptions { get; set; }

    void RefreshList();
}

/// <summary>
/// Default is fixed at 0 and the rest follow as 1 to 4, so inserting a member shifts the later
/// values.
/// </summary>
public enum EcOption
{
    Default = 0,
    Speex,
    Simple,
    WebRtc,
    Aec3
}
