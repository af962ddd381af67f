using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for OperatorActiveCallsView.xaml
    /// </summary>
    public partial class OperatorActiveCallsView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OperatorActiveCallsView()
        {
            // This control has no code-behind logic; its layout and bindings live in XAML.
            InitializeComponent();
        }
    }
}
