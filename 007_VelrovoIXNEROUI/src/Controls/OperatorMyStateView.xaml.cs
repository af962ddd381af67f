using System.Windows;
using System.Windows.Controls;
using Velrovo.IXNERO.Data.Model;
using Velrovo.IXNERO.Rsc.Properties;
using Velrovo.IXNERO.UI.Common;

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
