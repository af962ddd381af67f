/*
 * Holds a response decoded as a GDI+ image and can convert it into a WPF BitmapImage.
 */
using System.IO;
using System.Windows.Media.Imaging;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Web
{
    public class ImageResult : WebResult<System.Drawing.Image>
    {
        public BitmapImage ContentAsWpfBitmapImage
        {
            get
            {
                // Each read re-encodes Content as PNG into a new BitmapImage. OnLoad caching
                // decodes it fully during EndInit, which lets the using block dispose the stream
                // before returning.
                using (var ms = new MemoryStream())
                {
                    Content.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    ms.Position = 0;

                    var image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = ms;
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();

                    return image;
                }
            }
        }

        #region Constructor

        public ImageResult() { }

        #endregion
    }
}
