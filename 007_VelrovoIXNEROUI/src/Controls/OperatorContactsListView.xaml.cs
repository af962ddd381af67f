using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for OperatorContactsListView.xaml
    /// </summary>
    public partial class OperatorContactsListView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OperatorContactsListView()
        {
            // This control has no code-behind logic; its layout and bindings live in XAML.
            InitializeComponent();
        }
    }
}
