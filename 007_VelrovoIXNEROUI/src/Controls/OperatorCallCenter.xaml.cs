using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for OperatorCallCenter.xaml
    /// </summary>
    public partial class OperatorCallCenter : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OperatorCallCenter()
        {
            // This control has no code-behind logic; its layout and bindings live in XAML.
            InitializeComponent();
        }
    }
}
