using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    ///     Interaction logic for SearchResultGroup.xaml
    /// </summary>
    public partial class SearchResultGroup : UserControl
    {
        public SearchResultGroup()
        {
            // Creates the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
