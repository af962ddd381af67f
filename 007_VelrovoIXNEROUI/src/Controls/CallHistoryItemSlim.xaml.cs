/*
 * Code-behind for a slimmer call history entry; it only loads its markup and adds no behaviour of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls {
    /// <summary>
    /// Interaction logic for CallHistoryItemSlim.xaml
    /// </summary>
    public partial class CallHistoryItemSlim : UserControl {
        public CallHistoryItemSlim () {
            InitializeComponent ();
        }
    }
}
