using System.Windows.Media.Imaging;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

/// <summary>
/// The contents of the emojis seen in chat.
/// </summary>
public interface IEmojiDataContext
{
    /// <summary>
    /// Tooltip shown when hovering over the emoji.
    /// </summary>
    string TooltipText { get; set; }
    /// <summary>
    /// Which image to show when picking the emojis to send.
    /// </summary>
    BitmapImage Image { get; set; }
    /// <summary>
    /// The representation of the displayed image as unicode. It needs to conform to TTWriteEcl's requirements.
    /// </summary>
    string? Unicode { get; set; }
}
