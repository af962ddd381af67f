using System.Windows;
using System.Windows.Controls;
using Velrovo.IXNERO.UI.ViewModels;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for OperatorCallNotes.xaml
    /// </summary>
    public partial class OperatorCallNotes : UserControl
    {
        /// <summary>
        /// Constructor 
        /// </summary>
        public OperatorCallNotes()
        {
            InitializeComponent();
        }

        private void View_LostFocus(object sender, RoutedEventArgs e)
        {
            // Save the note when losing focus: This means pressing any button to go back to the
            // contacts list will also save the note.
            var vm = (OperatorCallNotesViewModel)DataContext;
            // LostFocus bubbles up from child controls, so the note is also saved each time focus
            // moves between fields inside this view.
            vm.SaveNote();
        }
    }
}
