/*
 * Code-behind for a call history entry that turns a double-click on the entry into a MakeCall
 * request.
 */
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velrovo.IXNERO.UI.Controls {
    /// <summary>
    /// Interaction logic for CallHistoryItem.xaml
    /// </summary>
    public partial class CallHistoryItem : UserControl {
        /// <summary>
        /// Static, so one handler receives requests from every entry, and the raising entry arrives
        /// as sender.
        /// </summary>
        public static event EventHandler MakeCall;
        protected virtual void OnMakeCall (EventArgs e) { MakeCall?.Invoke (this, e); }

        public CallHistoryItem () {
            InitializeComponent ();
        }

        private void Entry_MouseDoubleClick (object sender, MouseButtonEventArgs e) {
            OnMakeCall (EventArgs.Empty);
        }
    }
}
