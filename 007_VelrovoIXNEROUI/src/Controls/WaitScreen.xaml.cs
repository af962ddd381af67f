using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls;

/// <summary>
/// The wait screen shown over the operator screen while the login runs.
/// </summary>
public partial class WaitScreen : UserControl
{
    public WaitScreen()
    {
        InitializeComponent();
    }
}
