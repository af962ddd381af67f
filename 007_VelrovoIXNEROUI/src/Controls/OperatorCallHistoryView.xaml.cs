using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for OperatorCallHistoryView.xaml
    /// </summary>
    public partial class OperatorCallHistoryView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OperatorCallHistoryView()
        {
            // This control has no code-behind logic; its layout and bindings live in XAML.
            InitializeComponent();
        }
    }
}
