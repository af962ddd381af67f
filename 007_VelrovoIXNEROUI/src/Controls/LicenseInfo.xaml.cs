/*
 * Opens license hyperlinks with the shell's default handler and marks the event handled, so the
 * control does not navigate itself.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Velrovo.IXNERO.UI.Controls;

public partial class LicenseInfo : UserControl
{
    public LicenseInfo()
    {
        InitializeComponent();
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        e.Handled = true;
    }
}
