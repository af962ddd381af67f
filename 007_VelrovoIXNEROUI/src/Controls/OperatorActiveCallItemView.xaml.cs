/*
 * Lets an active call item be dragged as its view model, and toggles hold when the mouse is
 * released over its grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for OperatorActiveCallItemView.xaml
    /// </summary>
    public partial class OperatorActiveCallItemView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OperatorActiveCallItemView()
        {
            InitializeComponent();
        }

        /// <inheritdoc/>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DataObject data = new DataObject();
                // The drag payload is the data context, so drop targets receive the view model,
                // not the control.
                data.SetData(DataContext);

                Opacity = 0.3;

                // DoDragDrop blocks until the drop ends, so the item stays dimmed for the whole
                // drag.
                DragDrop.DoDragDrop(this, data, DragDropEffects.Move);

                Opacity = 1.0;
            }
        }

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Does nothing when the data context is not an OperatorActiveCallViewModel.
            if (DataContext is ViewModels.OperatorActiveCallViewModel operatorCallVm)
            {
                operatorCallVm.ToggleHoldCommand.Execute(null);
            }
        }
    }
}
