using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels
{
    /// <summary>
    /// One part of a presence indicator, the part that contains the avatar. It's public because maybe we want to see it on the overview or somewhere else (chatpartner list).
    /// </summary>
    public interface IAvatarDataContext
    {
        /// <summary>
        /// A wpf control that represents the avatar, can be something like an image, a bitmap, a textblock with initials...
        /// </summary>
        object Avatar { get; set; } //actually a usercontrol, as the needed avatar datatypes can vary (image, bitmap, combination of image and text...)

    }
}
