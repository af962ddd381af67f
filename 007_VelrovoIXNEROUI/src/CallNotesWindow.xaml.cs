using System.Windows;
using Velrovo.IXNERO.UI.ViewModels;

namespace Velrovo.IXNERO.UI;

/// <summary>
/// The notes of a call of the history (CallNotesViewModel): saved or sent as a mail.
/// </summary>
public partial class CallNotesWindow : Window
{
    public CallNotesWindow(CallNotesViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        viewModel.RequestClose += (s, e) => Close();
    }
}
