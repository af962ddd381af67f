/*
 * Builds a WPF list entry that shows an image beside a caption, converting a System.Drawing.Image
 * into a BitmapImage through the project's converter.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for SearchSelectionItem.xaml
    /// </summary>
    public partial class SearchSelectionItem : UserControl
    {
        public SearchSelectionItem(System.Drawing.Image img, string text)
        {
            InitializeComponent();
            // The converter result is cast with as, so any result that is not a BitmapImage leaves
            // the Source null.
            SelectionImage.Source = new Converters.ImageToBitmapImageConverter().Convert(img, typeof(BitmapImage), null, System.Globalization.CultureInfo.InvariantCulture) as BitmapImage;
            SelectionName.Text = text;
        }
    }
}
