using System;
using System.Windows;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.UI.Command;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// The main window's menu: settings, status text (DND with a text), DND off, forwarding, licence, error
/// report, centring the windows and exit. The identity's services are read when an entry is
/// chosen, so the menu works from before the login on.
/// </summary>
public class MenuViewModel : BindableBase
{
    private readonly Identity identity;
    private StatusTextWindow statusTextWindow;
    private SetForwardWindow setForwardWindow;
    private LicenseWindow licenseWindow;

    /// <summary>
    /// The owner opens its settings window; the sender is this menu.
    /// </summary>
    public event EventHandler OpenSettingsRequest;

    /// <summary>
    /// Every open window of the client moves into the visible work area.
    /// </summary>
    public event EventHandler BringToview;

    public RelayCommand SettingsCommand { get; }
    public RelayCommand StatusTextCommand { get; }
    public RelayCommand DndOffCommand { get; }
    public RelayCommand SetForwardCommand { get; }
    public RelayCommand ResetForwardCommand { get; }
    public RelayCommand LicenseCommand { get; }
    public RelayCommand ErrorReportCommand { get; }
    public RelayCommand BringToViewCommand { get; }
    public RelayCommand ExitCommand { get; }

    public MenuViewModel(Identity identity)
    {
        this.identity = identity;
        SettingsCommand = new RelayCommand(() => OpenSettingsRequest?.Invoke(this, EventArgs.Empty));
        StatusTextCommand = new RelayCommand(OpenStatusText, () => identity.IsLoggedIn);
        DndOffCommand = new RelayCommand(() => identity.DndHandling?.SetPersonDnd(false, "", null), () => identity.IsLoggedIn && identity.DndHandling != null);
        SetForwardCommand = new RelayCommand(() => OpenSetForward(""), CanForward);
        ResetForwardCommand = new RelayCommand(() => identity.SetForward.ResetForward(), CanForward);
        LicenseCommand = new RelayCommand(OpenLicense);
        ErrorReportCommand = new RelayCommand(OpenErrorReport);
        BringToViewCommand = new RelayCommand(() => BringToview?.Invoke(this, EventArgs.Empty));
        ExitCommand = new RelayCommand(() => Application.Current.Shutdown());
        identity.LoginFinished += (s, e) => Application.Current?.Dispatcher.BeginInvoke(new Action(RefreshCommands));
    }

    /// <summary>
    /// Forwarding is offered only where the server allows redirecting.
    /// </summary>
    private bool CanForward() => identity.IsLoggedIn && identity.UserSettings.AllowRedirect && identity.SetForward != null;

    private void RefreshCommands()
    {
        StatusTextCommand.RaiseCanExecuteChanged();
        DndOffCommand.RaiseCanExecuteChanged();
        SetForwardCommand.RaiseCanExecuteChanged();
        ResetForwardCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// The status text window: a text chosen or entered turns the person's DND on with it.
    /// </summary>
    public void OpenStatusText()
    {
        if (statusTextWindow != null)
        {
            statusTextWindow.Activate();
            return;
        }
        var viewModel = new StatusTextViewModel();
        statusTextWindow = new StatusTextWindow { DataContext = viewModel };
        statusTextWindow.Closed += (s, e) =>
        {
            statusTextWindow = null;
            if (!viewModel.Aborted)
            {
                Log.Info("Setting DND with status text.", tag: Tag.UI);
                identity.DndHandling?.SetPersonDnd(true, viewModel.StatusText, null);
            }
        };
        statusTextWindow.Show();
    }

    /// <summary>
    /// The forwarding window, with the number to forward to filled in where one is given.
    /// </summary>
    public void OpenSetForward(string number)
    {
        if (!CanForward())
        {
            return;
        }
        setForwardWindow?.Close();
        var viewModel = new SetForwardViewModel(identity.SetForward) { PhoneNumber = number ?? "" };
        var window = new SetForwardWindow { DataContext = viewModel };
        viewModel.SaveForward += (s, e) => window.Close();
        window.Closed += (s, e) => { if (setForwardWindow == window) setForwardWindow = null; };
        setForwardWindow = window;
        window.Show();
    }

    private void OpenLicense()
    {
        if (licenseWindow != null)
        {
            licenseWindow.Activate();
            return;
        }
        licenseWindow = new LicenseWindow();
        licenseWindow.Closed += (s, e) => licenseWindow = null;
        licenseWindow.Show();
    }

    private void OpenErrorReport()
    {
        new ErrorLogForm(null, null) { DataContext = identity }.Show();
    }
}
