/*
 * Code-behind that only loads the control's XAML-defined content at construction.
 */
namespace Velrovo.IXNERO.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class AvatarImage : UserControl
    {
        public AvatarImage()
        {
            InitializeComponent();
        }
    }
}
