/*
 * Shows a System.Drawing bitmap in a WPF user control by converting it to a BitmapImage and
 * setting it as the image source of the markup's Icon element.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velrovo.IXNERO.UI.Converters;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for BrandableIcon.xaml
    /// </summary>
    public partial class BrandableIcon : UserControl
    {
        public BrandableIcon(Bitmap Img)
        {
            InitializeComponent();
            // The as cast yields null if the converter returns anything but a BitmapImage, leaving
            // Icon without an image.
            Icon.ImageSource = new ImageToBitmapImageConverter().Convert(Img, typeof(BitmapImage), null, CultureInfo.InvariantCulture) as BitmapImage;
        }
    }
}
