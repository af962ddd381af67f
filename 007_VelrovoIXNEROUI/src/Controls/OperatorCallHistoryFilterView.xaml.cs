using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for OperatorCallHistoryFilterView.xaml
    /// </summary>
    public partial class OperatorCallHistoryFilterView : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public OperatorCallHistoryFilterView()
        {
            // This control has no code-behind logic; the filter layout and its bindings live in
            // XAML.
            InitializeComponent();
        }
    }
}
