using System.Windows;
using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    ///     Interaction logic for OperatorMyStateView.xaml
    /// </summary>
    public partial class OperatorMyStateView : UserControl
    {
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public OperatorMyStateView()
        {
            // Loads the XAML first; its named elements are null before this call completes.
            InitializeComponent();
        }
    }
}
