using System.Globalization;
using System.Windows.Input;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

/// <summary>
/// The settings the settings window shows, each over Settings.Instance and its setting name.
/// </summary>
public class UserSettings : BindableBase, IUserSettings
{
    private static Settings Store => Settings.Instance;

    public bool AllowRedirect => Store.GetBool(SettingNames.ALLOW_REDIRECT, true);

    public bool IsChatEnabled => Store.GetBool(SettingNames.ENABLE_CHAT, true);

    public bool AllowCti => Store.GetBool(SettingNames.Cti.CTI_ALLOWED, false);

    public bool EnableSipDetailLogging
    {
        get => Store.GetBool(SettingNames.SIP_DETAIL_LOGGING, false);
        set => Store.SetValue(SettingNames.SIP_DETAIL_LOGGING, value);
    }

    public bool SetCtiMode
    {
        get => Store.GetBool(SettingNames.Cti.CTI_MODE, false);
        set => Store.SetValue(SettingNames.Cti.CTI_MODE, value);
    }

    public bool UseZoom
    {
        get => Store.GetBool(SettingNames.Zoom.USEZOOM, false);
        set => Store.SetValue(SettingNames.Zoom.USEZOOM, value);
    }

    public bool UseSWRendering
    {
        get => Store.GetBool(SettingNames.USE_SW_RENDERING, true);
        set => Store.SetValue(SettingNames.USE_SW_RENDERING, value);
    }

    public bool RingTonePlaying { get; set; }

    public ICommand SelectRingToneCommand { get; set; }

    public ICommand PlayRingtoneCommand { get; set; }

    public ICommand DeleteRingToneCommand { get; set; }

    public string CustomRingTone
    {
        get => Store.GetString(SettingNames.CUSTOM_RINGTONE, "");
        set
        {
            Store.SetValue(SettingNames.CUSTOM_RINGTONE, value);
            OnPropertyChanged(nameof(RingTone));
        }
    }

    /// <summary>
    /// The custom ring tone when one is chosen, else the default one.
    /// </summary>
    public string RingTone => string.IsNullOrEmpty(CustomRingTone) ? Store.GetString(SettingNames.DEFAULT_RINGTONE, Velrovo.IXNERO.Resources.Const.Sounds.DEFAULTRINGTONE) : CustomRingTone;

    public AudioDevice DefaultRingDevice
    {
        get
        {
            var name = Store.GetString(SettingNames.DEFAULT_RING_DEVICE_NAME, "");
            return new AudioDevice(name, name);
        }
    }

    /// <summary>
    /// The region phone numbers are read in; without a setting, the one of the current culture.
    /// </summary>
    public string DefaultCultureInfo
    {
        get
        {
            var region = Store.GetString(SettingNames.DEFAULT_CULTURE_INFO, "");
            if (region != "") return region;
            // A neutral or invariant culture makes RegionInfo throw, so the current region is used then.
            try { return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName; }
            catch (ArgumentException) { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }
        }
    }
}
