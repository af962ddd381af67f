using System.Windows.Input;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

public interface IUserSettings
{
    bool AllowRedirect { get; }
    bool IsChatEnabled { get; }
    bool AllowCti { get; }
    bool EnableSipDetailLogging { get; set; }
    bool SetCtiMode { get; set; }
    bool UseZoom { get; set; }
    bool UseSWRendering { get; set; }
    bool RingTonePlaying { get; set; }
    ICommand SelectRingToneCommand { get; set; }
    ICommand PlayRingtoneCommand { get; set; }
    ICommand DeleteRingToneCommand { get; set; }
    string CustomRingTone { get; set; }
    string RingTone { get; }
    AudioDevice DefaultRingDevice { get; }
    string DefaultCultureInfo { get; }
}
