/*
 * Crops image bytes to a centred square, converts the square to a WPF image and keeps each result
 * in a dictionary keyed by a caller-supplied key. Cache(key, bytes) first looks for an existing
 * entry through Get and decodes only on a miss, then stores the result through AddImage. Get,
 * AddImage and Remove share one lock object around every dictionary access.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using DrawingImage = System.Drawing.Image;
using DrawingBitmap = System.Drawing.Bitmap;
using DrawingImageFormat = System.Drawing.Imaging.ImageFormat;
using System.Drawing;
using System;

namespace Velrovo.IXNERO.UI
{
    public class AvatarCache<T> : IAvatarCache<T>
    {
        /// <summary>
        /// Holds one image per key; it is only read or written while lockObject is held.
        /// </summary>
        private readonly Dictionary<T, ImageSource> cache = new Dictionary<T, ImageSource>();
        private readonly object lockObject = new object();
        private readonly int destWidth;
        private readonly int destHeight;

        /// <summary>
        /// A size of zero or less means the decoded image keeps the side length of the cropped
        /// square.
        /// </summary>
        public AvatarCache(int destWidth = 0, int destHeight = 0)
        {
            this.destWidth = destWidth;
            this.destHeight = destHeight;
        }

        public ImageSource Cache(T key, byte[] imageData)
        {
            if (key == null)
            {
                return null;
            }

            // When the key is already cached, imageData is ignored and the stored image is
            // returned without decoding.
            var img = Get(key);
            if (img != null)
            {
                return img;
            }

            img = ByteToImage(imageData);
            AddImage(key, img);
            return img;
        }

        public void Cache(T key, ImageSource img)
        {
            if (key == null)
            {
                Log.Error("Trying to add an image without key.", null, Tag.UICONTROLLER, null,
                    new System.NullReferenceException());
                return;
            }

            AddImage(key, img);
        }

        public void Remove(T key)
        {
            if (key == null)
            {
                Log.Error("Trying to remove a null-key from the avatar-cache.", null, Tag.UICONTROLLER, null,
                    new System.NullReferenceException());
                return;
            }

            lock (lockObject)
            {
                cache.Remove(key);
            }
        }

        public void AddImage(T key, ImageSource img)
        {
            if(key == null)
            {
                Log.Error("Trying to add a null-key from the avatar-cache.", null, Tag.UICONTROLLER, null,
                    new System.NullReferenceException());
                return;
            }

            lock (lockObject)
            {
                // The indexer replaces an existing entry for the same key, where Dictionary.Add
                // would throw on a duplicate.
                cache[key] = img;
            }
        }

        public ImageSource Get(T key)
        {
            if (key == null)
            {
                Log.Error("Trying to get an avatar with a null-key from the avatar-cache.", null, Tag.UICONTROLLER, null, new System.NullReferenceException());
                return null;
            }

            lock (lockObject)
            {
                // The lock is held only for the lookup, so callers receive the shared image object
                // itself.
                if (cache.TryGetValue(key, out var val))
                    return val;
            }

            return null;
        }

        private BitmapImage ByteToImage(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0)
            {
                return null;
            }

            try
            {
                var orgImg = new DrawingBitmap(new MemoryStream(imageData));
                var squareSize = Math.Min(orgImg.Width, orgImg.Height);
                var width = orgImg.Width;
                var height = orgImg.Height;
                var minDimension = Math.Min(width, height);
                // The offsets centre the crop on the longer side: for a 300x200 image, squareSize
                // is 200, x is (300-200)/2 = 50 and y is 0, so the source area (50,0,200,200)
                // fills the 200x200 target.
                var x = width > height ? (width - height) / 2 : 0;
                var y = height > width ? (height - width) / 2 : 0;
                Rectangle rec = new Rectangle(0, 0, squareSize, squareSize);
                DrawingBitmap squaredBmp = new DrawingBitmap(squareSize, squareSize);
                Graphics graph = Graphics.FromImage(squaredBmp);
                // SourceCopy writes the source pixels as they are, without blending them onto the
                // blank target bitmap.
                graph.CompositingMode = CompositingMode.SourceCopy;
                graph.CompositingQuality = CompositingQuality.HighQuality;
                graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graph.SmoothingMode = SmoothingMode.HighQuality;
                graph.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graph.DrawImage(orgImg, rec, x, y, minDimension, minDimension, GraphicsUnit.Pixel);

                var imageStream = new MemoryStream();
                squaredBmp.Save(imageStream, DrawingImageFormat.Png);
                // Save leaves the stream positioned at its end, so it is rewound for BitmapImage
                // to read the PNG from the start.
                imageStream.Position = 0;

                var image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = imageStream;
                // With no configured size, both sides fall back to the square's side, 200 in the
                // example above.
                image.DecodePixelHeight = this.destHeight > 0 ? this.destHeight : minDimension;
                image.DecodePixelWidth = this.destWidth > 0 ? this.destWidth : minDimension;
                image.EndInit();
                // A frozen BitmapImage cannot be changed and can be used from threads other than
                // the one that created it.
                image.Freeze();

                orgImg.Dispose();
                graph.Dispose();
                squaredBmp.Dispose();

                return image;
            }
            catch (Exception ex)
            {
                // Any decoding or drawing failure is logged and turned into a null result instead
                // of an exception.
                Log.Error("Error creating Avatar image.", null, Tag.UICONTROLLER, null, ex);
                return null;
            }
        }
    }
}
