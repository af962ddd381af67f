using System.Windows.Media.Imaging;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// One emoji of the emoji drawer.
/// </summary>
public class EmojiDataContext(BitmapImage image, string unicode, string tooltipText) : IEmojiDataContext
{
    public string TooltipText { get; set; } = tooltipText;
    public BitmapImage Image { get; set; } = image;
    public string? Unicode { get; set; } = unicode;
}
