using System.Windows;

namespace Velrovo.IXNERO.UI;

/// <summary>
/// A person's details (IWindowControl.OpenPersonDetailWindow): the person, its numbers and
/// addresses with their actions, and its calls, all from the view model given as DataContext.
/// </summary>
public partial class PersonDetailWindow : Window
{
    public PersonDetailWindow()
    {
        InitializeComponent();
    }
}
