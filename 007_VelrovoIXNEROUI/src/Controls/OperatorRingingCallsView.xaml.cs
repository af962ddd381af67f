/*
 * Code-behind for the ringing calls view; its constructor only loads the markup and adds no extra
 * behaviour.
 */
using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    ///     Interaction logic for OperatorRingingCallsView.xaml
    /// </summary>
    public partial class OperatorRingingCallsView : UserControl
    {
        public OperatorRingingCallsView()
        {
            InitializeComponent();
        }
    }
}
