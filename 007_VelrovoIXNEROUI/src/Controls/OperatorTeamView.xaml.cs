using System.Windows;
using System.Windows.Controls;
using Velrovo.IXNERO.UI.ViewModels;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    ///     Interaction logic for OperatorTeamView.xaml
    /// </summary>
    public partial class OperatorTeamView : UserControl
    {
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public OperatorTeamView()
        {
            // Loads the XAML; named elements are null until it returns.
            InitializeComponent();
        }
    }
}
