using System;
using System.Linq;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip;
using Velrovo.UniConnect.Pjsip.Common;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

/// <summary>
/// Chooses the SIP engine's audio devices by name. Engines without devices of their own (CTI)
/// have nothing to choose.
/// </summary>
public class AudioDeviceManager
{
    private static readonly Lazy<AudioDeviceManager> instance = new(() => new AudioDeviceManager());

    public static AudioDeviceManager Instance => instance.Value;

    private static ISipAudioDeviceManager Devices => SIP.Available ? SIP.AudioDeviceManager : null;

    public string DefaultSpeakerDeviceName
    {
        get => Devices?.DefaultSpeakerDevice?.Name;
        set
        {
            var device = Devices?.SpeakerDevices.FirstOrDefault(d => d.Name == value);
            if (device != null)
            {
                Devices.DefaultSpeakerDevice = device;
            }
        }
    }

    /// <summary>
    /// Points the engine's extra speaker, which plays the ring tone, at the user's ring device
    /// (UserSettings.DefaultRingDevice), where one is chosen and present.
    /// </summary>
    internal void SelectRingDevice()
    {
        var name = new UserSettings().DefaultRingDevice.Name;
        var device = string.IsNullOrEmpty(name) ? null : Devices?.SpeakerDevices.FirstOrDefault(d => d.Name == name);
        if (device != null && Devices.DefaultExtraSpeakerDevice != device)
        {
            Devices.DefaultExtraSpeakerDevice = device;
        }
    }

    /// <summary>
    /// Puts the microphone (where one is stored and present) and the echo canceller's tail length
    /// stored in the settings in place in the engine: when the engine has started and when the
    /// settings window changes them.
    /// </summary>
    public void ApplyMicrophoneAndEcho()
    {
        var devices = Devices;
        if (devices == null)
        {
            return;
        }
        try
        {
            var name = Settings.Instance.GetString(SettingNames.DEFAULT_MICROPHONE_DEVICE_NAME, "");
            var microphone = string.IsNullOrEmpty(name) ? null : devices.MicrophoneDevices.FirstOrDefault(d => d.Name == name);
            if (microphone != null)
            {
                devices.DefaultMicrophoneDevice = microphone;
            }
            devices.EcTailLength = Settings.Instance.GetInt(SettingNames.EC_TAIL_LENGTH, DefaultSettingValues.EC_TAIL_LENGTH_DEFAULT);
        }
        catch (Exception ex)
        {
            // The engine keeps its own choice; a login goes on.
            Log.Warn("The stored microphone and echo settings could not be applied.", tag: Tag.Audio, exception: ex);
        }
    }
}
