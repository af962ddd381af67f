using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    ///     Interaction logic for PopupWindow.xaml
    /// </summary>
    public partial class PopupWindow : UserControl
    {
        public PopupWindow()
        {
            // Creates the elements declared in the XAML.
            InitializeComponent();
        }      
    }
}
