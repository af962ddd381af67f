using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.Platform.WpfHotkey;
using Velrovo.UniConnect.Pjsip;
using Velrovo.UniConnect.SearchEngine;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// The settings of this computer the settings window shows besides the user's: audio devices, echo
/// cancellation, the region numbers are read in, the CTI device and the hotkeys (switching one on or off loads
/// the global hotkeys again). Each is read from and written to Settings.Instance; the ring device
/// is put in place by the business layer when a call rings.
/// </summary>
public class LocalSettingsViewModel(IUserSettings userSettings) : BindableBase
{
    private static Settings Store => Settings.Instance;

    private bool Get(string name, bool defaultValue) => Store.GetBool(name, defaultValue);

    private void Set(string name, object value, string property, bool hotkeys = false)
    {
        Store.SetValue(name, value);
        OnPropertyChanged(property);
        if (hotkeys)
        {
            HotkeyManager.OnHotkeySettingsChanged();
        }
    }

    public bool UseHotkeys { get => Get(SettingNames.USE_HOTKEYS, true); set => Set(SettingNames.USE_HOTKEYS, value, nameof(UseHotkeys), true); }
    public bool UseAnswerAudio { get => Get(SettingNames.USE_ANSWERAUDIO, true); set => Set(SettingNames.USE_ANSWERAUDIO, value, nameof(UseAnswerAudio), true); }
    public bool UseHangup { get => Get(SettingNames.USE_HANGUP, true); set => Set(SettingNames.USE_HANGUP, value, nameof(UseHangup), true); }
    public bool UseDialClipboard { get => Get(SettingNames.USE_DIALCLIPBOARD, true); set => Set(SettingNames.USE_DIALCLIPBOARD, value, nameof(UseDialClipboard), true); }
    public bool UseHold { get => Get(SettingNames.USE_HOLD, true); set => Set(SettingNames.USE_HOLD, value, nameof(UseHold), true); }
    public bool BringToFrontOnHotkey { get => Get(SettingNames.BRINGTOFRONTONHOTKEY, false); set => Set(SettingNames.BRINGTOFRONTONHOTKEY, value, nameof(BringToFrontOnHotkey)); }

    public int EcTailLength
    {
        get => Store.GetInt(SettingNames.EC_TAIL_LENGTH, DefaultSettingValues.EC_TAIL_LENGTH_DEFAULT);
        set
        {
            Set(SettingNames.EC_TAIL_LENGTH, value, nameof(EcTailLength));
            AudioDeviceManager.Instance.ApplyMicrophoneAndEcho();
        }
    }

    /// <summary>
    /// The two-letter regions phone numbers can be read in.
    /// </summary>
    public List<string> Countries { get; } = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
        .Select(c => { try { return new RegionInfo(c.Name).TwoLetterISORegionName; } catch { return null; } })
        .Where(r => r is { Length: 2 }).Distinct().OrderBy(r => r).ToList();

    public string Country
    {
        get => userSettings.DefaultCultureInfo;
        set
        {
            Set(SettingNames.DEFAULT_CULTURE_INFO, value, nameof(Country));
            SearchManager.Instance.SetCountryCode(value);
        }
    }

    public List<string> Microphones => SIP.Available ? SIP.AudioDeviceManager.MicrophoneDevices.Select(d => d.Name).ToList() : [];
    public List<string> Speakers => SIP.Available ? SIP.AudioDeviceManager.SpeakerDevices.Select(d => d.Name).ToList() : [];

    public string Microphone
    {
        get => Store.GetString(SettingNames.DEFAULT_MICROPHONE_DEVICE_NAME, "");
        set
        {
            Set(SettingNames.DEFAULT_MICROPHONE_DEVICE_NAME, value, nameof(Microphone));
            AudioDeviceManager.Instance.ApplyMicrophoneAndEcho();
        }
    }

    public string Speaker
    {
        get => Store.GetString(SettingNames.DEFAULT_SPEAKER_DEVICE_NAME, "");
        set
        {
            Set(SettingNames.DEFAULT_SPEAKER_DEVICE_NAME, value, nameof(Speaker));
            AudioDeviceManager.Instance.DefaultSpeakerDeviceName = value;
        }
    }

    /// <summary>
    /// The user's own phone devices, by name; CTI mode uses the chosen one from the next login.
    /// </summary>
    public List<Velrovo.UniConnect.Crown.ApiObjects.Device> CtiDevices => Identity.ProvisionedIdentity?.OwnDevices ?? [];

    public long CtiDeviceId { get => Store.GetLong(SettingNames.Cti.CTI_DEVICEID, 0); set => Set(SettingNames.Cti.CTI_DEVICEID, value, nameof(CtiDeviceId)); }

    public string RingDevice { get => userSettings.DefaultRingDevice.Name; set => Set(SettingNames.DEFAULT_RING_DEVICE_NAME, value, nameof(RingDevice)); }
}
