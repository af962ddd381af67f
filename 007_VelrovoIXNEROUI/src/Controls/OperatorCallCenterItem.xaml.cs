using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for OperatorCallCenterItem.xaml
    /// </summary>
    public partial class OperatorCallCenterItem : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OperatorCallCenterItem()
        {
            // This control has no code-behind logic; its layout and bindings live in XAML.
            InitializeComponent();
        }
    }
}
