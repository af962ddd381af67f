using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

/// <summary>
/// The presence object can be used anywhere in the UI, it provides the avatar and the real-time presence status. The actual usercontrol containing this viewmodel can be styled and decorated afterwards, that is not needed at design-time.
/// </summary>
public interface IPartnerAvatarStatusViewModel
{
    /// <summary>
    /// Both parts are settable so avatar and presence can be replaced on their own.
    /// </summary>
    IAvatarDataContext AvatarDataContext { get; set; }
    IPresenceDataContext PresenceDataContext { get; set; }

}
