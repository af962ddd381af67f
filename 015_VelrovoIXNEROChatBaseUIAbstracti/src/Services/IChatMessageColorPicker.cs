using System.Windows.Media;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;

/// <summary>
/// Gives each sender a color of its own.
/// </summary>
public interface IChatMessageColorPicker
{
    SolidColorBrush PickColor(string senderExtId);
}
