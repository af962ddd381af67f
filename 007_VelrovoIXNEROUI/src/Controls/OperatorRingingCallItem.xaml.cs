/*
 * Makes a ringing call item draggable: moving the mouse with the left button held starts a drag
 * carrying its data context, which a drop target can read back by type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    ///     Interaction logic for OperatorRingingCallItem.xaml
    /// </summary>
    public partial class OperatorRingingCallItem : UserControl
    {
        public OperatorRingingCallItem()
        {
            InitializeComponent();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var dataObject = new DataObject();
                dataObject.SetData(DataContext);

                Opacity = 0.3;
                // Blocks until the drag ends, so the item is dimmed only while dragging.
                DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Copy | DragDropEffects.Move);
                Opacity = 1;
            }
        }
    }
}
