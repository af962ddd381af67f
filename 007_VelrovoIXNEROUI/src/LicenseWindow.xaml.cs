/*
 * Code-behind for a plain WPF window that only loads its XAML.
 */
using System.Windows;

namespace Velrovo.IXNERO.UI
{
    public partial class LicenseWindow : Window
    {
        public LicenseWindow() => InitializeComponent();
    }
}
