/*
 * Code-behind for the call history tab, whose three toggle buttons work as mutually exclusive
 * subtabs for All, Missed and Personal history. Each handler first re-checks its button if the
 * click unchecked it. Then, once SetCallHistory has supplied an identity, it logs the change,
 * unchecks the other two buttons and calls CallHistorySwitchMissedAll. Until an identity is set, a
 * click is undone and nothing switches.
 */
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for CallHistoryTab.xaml
    /// </summary>
    public partial class CallHistoryTab : UserControl
    {

        /// <summary>
        /// Null until SetCallHistory runs; while it is null, every handler reverts its button's
        /// check.
        /// </summary>
        private Identity identity;

        public CallHistoryTab()
        {
            InitializeComponent();
        }

        private void ToggleButtonAll_Click(object sender, RoutedEventArgs e)
        {
            // An unchecked button after the click means the active subtab was clicked again;
            // re-checking keeps it selected and skips the switch.
            if (ButtonCallHistoryAll.IsChecked == false)
            {
                ButtonCallHistoryAll.IsChecked = true;
                return;
            }
            if (identity != null)
            {
                // Derives the log label from the clicked button's name, e.g.
                // "ButtonCallHistoryAll" becomes "All".
                var desc = ((ToggleButton)e.Source).Name.Replace("ButtonCallHistory","");
                Log.Info($"Changing call history subtab to \"{desc}\".", tag: Velrovo.UniConnect.Logging.Tag.UICallHistory);

                ButtonCallHistoryMissed.IsChecked = false;
                ButtonCallHistoryPersonal.IsChecked = false;
                // The three subtabs differ only in this flag pair: All sends (true, false), Missed
                // (false, false), Personal (true, true).
                identity.CallHistorySwitchMissedAll(true, false);
            }
            else
            {
                // Undoes the check so the button does not show a subtab that was never applied.
                ButtonCallHistoryAll.IsChecked = false;
            }  
        }

        private void ToggleButtonMissed_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonCallHistoryMissed.IsChecked == false)
            {
                ButtonCallHistoryMissed.IsChecked = true;
                return;
            }

            if (identity != null)
            {
                var desc = ((ToggleButton)e.Source).Name.Replace("ButtonCallHistory", "");
                Log.Info($"Changing call history subtab to \"{desc}\".", tag: Velrovo.UniConnect.Logging.Tag.UICallHistory);

                ButtonCallHistoryAll.IsChecked = false;
                ButtonCallHistoryPersonal.IsChecked = false;
                identity.CallHistorySwitchMissedAll(false, false);
            }
            else
            {
                ButtonCallHistoryMissed.IsChecked = false;
            }
        }

        private void ToggleButtonPersonal_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonCallHistoryPersonal.IsChecked == false)
            {
                ButtonCallHistoryPersonal.IsChecked = true;
                return;
            }

            if (identity != null)
            {
                var desc = ((ToggleButton)e.Source).Name.Replace("ButtonCallHistory", "");
                Log.Info($"Changing call history subtab to \"{desc}\".", tag: Velrovo.UniConnect.Logging.Tag.UICallHistory);

                ButtonCallHistoryAll.IsChecked = false;
                ButtonCallHistoryMissed.IsChecked = false;
                identity.CallHistorySwitchMissedAll(true, true);
            }
            else
            {
                ButtonCallHistoryPersonal.IsChecked = false;
            }
        }

        public void SetCallHistory (Identity identity)
        {
            this.identity = identity;
        }
    }
}
