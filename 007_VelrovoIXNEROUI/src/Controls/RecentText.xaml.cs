using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    ///     Interaction logic for RecentText.xaml
    /// </summary>
    public partial class RecentText : UserControl
    {
        public RecentText()
        {
            // Creates the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
