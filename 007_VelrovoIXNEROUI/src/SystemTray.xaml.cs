using System;
using System.IO;
using System.Linq;
using System.Windows;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.Resources;
using Forms = System.Windows.Forms;

namespace Velrovo.IXNERO.UI;

/// <summary>
/// The tray icon (Windows Forms' NotifyIcon) of a logged-in identity (the DataContext), held by an
/// invisible window. Its entries bring the client's windows into view and end the client;
/// BringToView tells the windows to move into the work area.
/// </summary>
public partial class SystemTray : Window
{
    private readonly Forms.NotifyIcon notifyIcon;

    public event EventHandler BringToView;

    public SystemTray()
    {
        InitializeComponent();
        notifyIcon = new Forms.NotifyIcon
        {
            Text = Brandings.ProductName,
            Icon = LoadIcon(),
            ContextMenuStrip = new Forms.ContextMenuStrip(),
        };
        notifyIcon.ContextMenuStrip.Items.Add(Brandings.ProductName, null, (s, e) => ShowWindows());
        notifyIcon.ContextMenuStrip.Items.Add(Properties.Resources.Exit, null, (s, e) => Application.Current.Shutdown());
        notifyIcon.DoubleClick += (s, e) => ShowWindows();
        notifyIcon.Visible = true;
        DataContextChanged += (s, e) =>
        {
            if (e.NewValue is Identity identity)
            {
                notifyIcon.Text = $"{Brandings.ProductName} - {identity.Username}";
            }
        };
    }

    /// <summary>
    /// The branding's icon beside the exe; the system's application icon where it is missing.
    /// </summary>
    private static System.Drawing.Icon LoadIcon()
    {
        var file = Path.Combine(Velrovo.Platform.Toolbox.App.Assemblies.Exe.Folder, "Resources", "icon_velrovo.ico");
        return File.Exists(file) ? new System.Drawing.Icon(file) : System.Drawing.SystemIcons.Application;
    }

    /// <summary>
    /// Restores the client's minimized main windows and tells every window to come into view.
    /// </summary>
    private void ShowWindows()
    {
        foreach (var window in Application.Current.Windows.OfType<Window>().Where(w => w is IdentityWindow || w is OperatorScreen))
        {
            window.ShowInTaskbar = true;
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
        }
        BringToView?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnClosed(EventArgs e)
    {
        notifyIcon.Dispose();
        base.OnClosed(e);
    }
}
