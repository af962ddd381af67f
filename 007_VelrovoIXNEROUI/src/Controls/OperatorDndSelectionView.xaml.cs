using System.Windows;
using System.Windows.Controls;
using Velrovo.IXNERO.UI.ViewModels;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    ///     Interaction logic for OperatorDndSelectionView.xaml
    /// </summary>
    public partial class OperatorDndSelectionView : UserControl
    {
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public OperatorDndSelectionView()
        {
            // Builds the tree from the XAML; named elements stay null until this returns.
            InitializeComponent();
        }
    }
}
