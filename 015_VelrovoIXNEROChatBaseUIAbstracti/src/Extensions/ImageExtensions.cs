using System.IO;
using System.Windows.Media.Imaging;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Extensions;

public static class ImageExtensions
{
    /// <summary>
    /// Converts a GDI+ image into a frozen WPF bitmap, decoded at once so the stream can be
    /// released and the bitmap used from any thread.
    /// </summary>
    public static BitmapImage ToBitmapImageOptimized(this System.Drawing.Image image)
    {
        using var stream = new MemoryStream();
        image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        stream.Position = 0;

        var bitmap = new BitmapImage();
        bitmap.BeginInit();
        bitmap.CacheOption = BitmapCacheOption.OnLoad;
        bitmap.StreamSource = stream;
        bitmap.EndInit();
        bitmap.Freeze();
        return bitmap;
    }
}
