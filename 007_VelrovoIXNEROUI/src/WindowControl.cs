using Velrovo.IXNERO.UI.ViewModels;

namespace Velrovo.IXNERO.UI;

/// <summary>
/// Opens the person-detail window for the view models (team members, contacts, search results).
/// </summary>
public class WindowControl : IWindowControl
{
    public void OpenPersonDetailWindow(IPersonDisplayViewModel viewModel)
    {
        new PersonDetailWindow { DataContext = viewModel }.Show();
    }
}
