using System;
using System.Linq;
using Velrovo.UniConnect.Pjsip;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

/// <summary>
/// Chooses the SIP engine's audio devices by name and keeps the choice in the settings.
/// </summary>
public class AudioDeviceManager
{
    private static readonly Lazy<AudioDeviceManager> instance = new(() => new AudioDeviceManager());

    public static AudioDeviceManager Instance => instance.Value;

    public string DefaultSpeakerDeviceName
    {
        get => SIP.AudioDeviceManager.DefaultSpeakerDevice?.Name;
        set
        {
            var device = SIP.AudioDeviceManager.SpeakerDevices.FirstOrDefault(d => d.Name == value);
            if (device != null)
            {
                SIP.AudioDeviceManager.DefaultSpeakerDevice = device;
                Settings.Instance.SetValue(SettingNames.DEFAULT_SPEAKER_DEVICE_NAME, value);
            }
        }
    }
}
