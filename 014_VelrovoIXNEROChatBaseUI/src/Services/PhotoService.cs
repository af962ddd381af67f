/*
 * Turns avatar bytes, fetched through an externally supplied delegate, into displayable images: a
 * System.Drawing image or a WPF BitmapImage. Both methods ask the delegate for the id's bytes and
 * use a bundled default image when the delegate is unset or returns nothing. They also log and
 * return the default when decoding throws.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using Velrovo.IXNERO.ChatBase.Abstractions;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Extensions;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;
using Velrovo.Platform.Logging;
using SysImage = System.Drawing.Image;

namespace Velrovo.IXNERO.ChatBase.UI.Services
{
    internal class PhotoService : IPhotoService
    {
        private readonly IExternalDelegates _externalDelegates;

        public PhotoService(IExternalDelegates externalDelegates)
        {
            _externalDelegates = externalDelegates ?? throw new ArgumentNullException(nameof(externalDelegates));
        }

        public Image GetImage(string id)
        {
            // The null-conditional call yields null when no delegate is set, which the check below
            // treats like empty data.
            var data = _externalDelegates.GetAvatarExternally?.Invoke(id);
            if (data == null || data.Length <= 0)
            {
                return Properties.Resources.DefaultImage;
            }

            try
            {
                // The stream stays undisposed because GDI+ images need their source stream open
                // for their whole lifetime.
                return SysImage.FromStream(new MemoryStream(data));
            }
            catch (Exception error)
            {
                Log.Error($"Error loading Avatar from byteStream. ID={id};", null, null, null, error);
                return Properties.Resources.DefaultImage;
            }
        }

        public BitmapImage GetImageOptimized(string id)
        {
            var data = _externalDelegates.GetAvatarExternally?.Invoke(id);
            if (data == null || data.Length <= 0)
                return Properties.Resources.DefaultImage.ToBitmapImageOptimized();
            try
            {
                using (MemoryStream byteStream = new MemoryStream(data))
                {
                    var tempImage = new BitmapImage();
                    tempImage.BeginInit();
                    // OnLoad reads and decodes all the data during EndInit, so the using block can
                    // dispose the stream before the returned image is used.
                    tempImage.CacheOption = BitmapCacheOption.OnLoad;
                    tempImage.StreamSource = byteStream;
                    tempImage.EndInit();
                    return tempImage;
                }
            }
            catch (Exception error)
            {
                Log.Error($"Error loading Avatar from byteStream. ID={id};", null, null, null, error);
                return Properties.Resources.DefaultImage.ToBitmapImageOptimized();
            }
        }
    }
}
