using System.Windows;
using System.Windows.Controls;
using Velrovo.IXNERO.UI.ViewModels;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for OperatorPostProcessView.xaml
    /// </summary>
    public partial class OperatorPostProcessView : UserControl
    {
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public OperatorPostProcessView()
        {
            // Must run before anything touches named elements, which are created from the XAML
            // here.
            InitializeComponent();
        }
    }
}
