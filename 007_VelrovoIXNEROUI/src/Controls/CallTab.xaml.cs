/*
 * Forwards the call toolbar's button clicks to the IIdentity held in DataContext, logging most
 * actions first. Each handler casts DataContext directly, so it must implement IIdentity by the
 * time any button is clicked, or the cast throws.
 */
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.Events;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Velrovo.IXNERO.UI.Controls {
  /// <summary>
  /// Interaction logic for CallTab.xaml
  /// </summary>
  public partial class CallTab : UserControl {

    public CallTab () {
      InitializeComponent ();
    }

    /// <summary>
    /// Unlike the other handlers, this one writes no log entry before forwarding.
    /// </summary>
    private void TakeoverCall_Click (object sender, RoutedEventArgs e)
    {
      ((IIdentity)DataContext).TakeoverCall ();
    }

    private void CancelTakeover_Click (object sender, RoutedEventArgs e) {
      Log.Info ("User cancelled call takeover offer.", tag: Velrovo.UniConnect.Logging.Tag.UICall);
      ((IIdentity)DataContext).HideTakeoverCall ();
      // Marks the routed click as handled so it stops bubbling to enclosing elements.
      e.Handled = true;
    }

    private void ConferenceCall_Click (object sender, RoutedEventArgs e) {
      // One button toggles the conference: HasConference decides whether this click stops it or
      // starts it.
      if (((IIdentity)DataContext).HasConference) {
        Log.Debug ("Stop conference clicked.", tag: Velrovo.UniConnect.Logging.Tag.UICall);
        ((IIdentity)DataContext).StopConference ();
      } else {
        Log.Debug ("Start conference clicked.", tag: Velrovo.UniConnect.Logging.Tag.UICall);
        ((IIdentity)DataContext).StartConference ();
      }
    }

    private void Merge_Click (object sender, RoutedEventArgs e) {
      Log.Debug ("Merge calls clicked.", tag: Velrovo.UniConnect.Logging.Tag.UICall);
      ((IIdentity)DataContext).MergeCalls ();
    }

    private void HangupAll_Click (object sender, RoutedEventArgs e) {
      Log.Debug ("Hangup all calls clicked.", tag: Velrovo.UniConnect.Logging.Tag.UICall);
      ((IIdentity)DataContext).HangupAllCalls ();
    }
  }
}
