using System;
using System.Linq;
using Velrovo.UniConnect.Pjsip;
using Velrovo.UniConnect.Pjsip.Common;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

/// <summary>
/// Chooses the SIP engine's audio devices by name and keeps the choice in the settings. Engines
/// without devices of their own (CTI) have nothing to choose.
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
                Settings.Instance.SetValue(SettingNames.DEFAULT_SPEAKER_DEVICE_NAME, value);
            }
        }
    }

    /// <summary>
    /// Points the engine's extra speaker, which plays the ring tone, at the ring device stored in
    /// the settings, where one is stored and present.
    /// </summary>
    internal void SelectRingDevice()
    {
        var name = Settings.Instance.GetString(SettingNames.DEFAULT_RING_DEVICE_NAME, "");
        var device = string.IsNullOrEmpty(name) ? null : Devices?.SpeakerDevices.FirstOrDefault(d => d.Name == name);
        if (device != null && Devices.DefaultExtraSpeakerDevice != device)
        {
            Devices.DefaultExtraSpeakerDevice = device;
        }
    }
}
