/*
 * Accepts drops of calls onto a contact view and forwards each recognised call to the contact's
 * view model, which takes either an active or a ringing call item.
 */
using System.Windows;
using System.Windows.Controls;
using Velrovo.IXNERO.UI.ViewModels;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    ///     Interaction logic for OperatorContactView.xaml
    /// </summary>
    public partial class OperatorContactView : UserControl
    {
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public OperatorContactView()
        {
            InitializeComponent();
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);

            // Yields null when the dropped data holds no active call, so the check below skips it.
            var activeCallItem = e.Data.GetData(typeof(OperatorActiveCallViewModel)) as OperatorActiveCallViewModel;
            if (activeCallItem is not null)
            {
                ((OperatorContactViewModel) DataContext).ForwardCall(activeCallItem);
            }

            var ringingCallItem =
                e.Data.GetData(typeof(OperatorRingingCallItemViewModel)) as OperatorRingingCallItemViewModel;
            if (ringingCallItem is not null)
            {
                ((OperatorContactViewModel) DataContext).ForwardCall(ringingCallItem);
            }

            // Marked handled even when nothing was forwarded, so the drop stops here.
            e.Handled = true;
        }
    }
}
