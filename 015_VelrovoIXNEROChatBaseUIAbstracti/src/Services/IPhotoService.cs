using System.Windows.Media.Imaging;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;

/// <summary>
/// Avatar pictures of contacts, with a default picture where a contact has none.
/// </summary>
public interface IPhotoService
{
    System.Drawing.Image GetImage(string id);
    BitmapImage GetImageOptimized(string id);
}
