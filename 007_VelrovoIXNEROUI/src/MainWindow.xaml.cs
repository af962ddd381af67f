/*
 * Acts only as a startup dispatcher: it closes itself in every path and opens the window that fits
 * the startup state instead. An unused provisioning link clicked at launch starts a fresh login
 * with the link's parsed values, after clearing earlier accounts. Without such a link, a
 * provisioned identity opens either the operator screen or an identity window and logs in
 * automatically; with neither, an empty identity window is shown. The tray field is shared between
 * OpenProvisionedWindow and its login handler.
 */
#pragma warning disable CS1591

using System.Windows;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.UI.ViewModels;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.IXNERO.Resources;
using Velrovo.IXNERO.UI.Properties;
using Velrovo.UniConnect.SearchEngine;

namespace Velrovo.IXNERO.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Stays null until a login finishes for an identity not in visible mode, so it can still
        /// be null when handed to the operator screen.
        /// </summary>
        private SystemTray systemTray;

        public MainWindow()
        {
            // In uninstall mode the window closes before InitializeComponent and nothing else
            // runs.
            if (App.UninstallMode)
            {
                Close();
                return;
            }

            InitializeComponent();

            if (!string.IsNullOrEmpty(App.ClickedURL) )
            {
                // A link is honoured once; a reused link falls through to the provisioned-account
                // path below.
                if (!CommunicationControl.LinkAlreadyUsed(App.ClickedURL))
                {
                    // The token is masked so it never reaches the log, while the other parsed
                    // values are written out.
                    Log.Debug("App started via click on provisioning-link. " +
                        "Server=" + App.ParsedServer +
                        "; UserName=" + App.ParsedUserName +
                        "; Token=***" +
                        "; HotdeskingId=" + App.ParsedHotdeskingId + ";", tag: Tags.IdentityLogin);

                    Log.Debug("Clicked URL=" + App.ClickedURL + ";", tag: Tags.IdentityLogin);

                    

                    Identity idy = new Identity();
                    idy.IsConnecting = true;

                    var iw = new IdentityWindow(idy);
                    iw.Show();

                    // The login form is filled after Show; the hotdesking box is ticked only when
                    // the link carried a hotdesking id.
                    iw.LoginControl.TextBoxUserName.Text = App.ParsedUserName;
                    iw.LoginControl.TextBoxServer.Text = App.ParsedServer;
                    iw.LoginControl.TextBoxHotDeskingId.Text = App.ParsedHotdeskingId;
                    iw.LoginControl.ChkHotDesking.IsChecked = !string.IsNullOrEmpty(App.ParsedHotdeskingId);

                    // Captured before ResetProvisioning so a failed link can fall back to the
                    // account that was provisioned before.
                    var oldProvisioning = Identity.ProvisionedIdentity;

                    idy.ResetProvisioning();

                    Log.Debug("Deactivating previous used account(s).", tag: Tags.IdentityLogin);
                    // Earlier accounts are deactivated before the new login starts.
                    DBCleaner.Instance.ResetAll();

                    idy.LoginFinished += (s, e) =>
                    {
                        if (e.Success)
                        {
                            // Only a successful login marks the link as used, so a failed link can
                            // be clicked again.
                            CommunicationControl.MarkLinkAsClicked(App.ClickedURL);
                        }
                        else
                        {
                            SafeInvoke.InvokeMethod(() =>
                            {
                                // OK with an earlier provisioning reopens that account and closes
                                // this identity window; Cancel, or no earlier provisioning, leaves
                                // the window open.
                                var result = MessageBox.Show(Velrovo.IXNERO.UI.Properties.Resources.InvalidLink, Brandings.ProductName, MessageBoxButton.OKCancel);

                                var returnedToOldProvisioning = false;
                                if (result == MessageBoxResult.OK && oldProvisioning != null)
                                {
                                    returnedToOldProvisioning = true;
                                    OpenProvisionedWindow(oldProvisioning);
                                }

                                if (returnedToOldProvisioning)
                                {
                                    Log.Debug("Started with invalid link. Closing application and restarting with last known provisioning.", tag: Tags.IdentityLogin);
                                    iw.Close();
                                    idy.Dispose();
                                }

                            }, this);
                        }
                    };

                    // The handler is attached first so the result is not missed; the main window
                    // then closes without waiting for it.
                    idy.Login(App.ParsedToken);

                    Close();
                    return;
                }
                else
                {
                    Log.Warn("App was started by clicking a provisioning-link that was already used before. Starting provisioned account.", tag: Tags.IdentityLogin);
                }
            }

            // Reached when no link was clicked or the link was already used.
            var showStartView = true;
            if (Identity.ProvisionedIdentity != null)
            {
                showStartView = false;
                OpenProvisionedWindow(Identity.ProvisionedIdentity);
            }


            if (showStartView)
            {
                var iw = new IdentityWindow(new Identity());
                iw.Show();
            }
            Close();
        }

        private void OpenProvisionedWindow(Identity identity)
        {
            IdentityWindow iw = null;
            if (identity.IsOperatorMode)
            {
                // The identity itself is passed for most of the view model's parameters, next to
                // its own services and the shared search manager.
                var operatorModel = new OperatorViewModel(identity, identity, identity.EnvironmentManager, identity.TeamService, identity.PresenceService, identity, identity, identity.CallHistory, identity, identity.ActiveCallManager,
                    identity.DndHandling, identity.DndHandling, identity.RoutesManager, SearchManager.Instance, identity.CallCenterTeams, identity, identity, identity.UserSettings, identity, identity, identity, identity.SetForward);
                var operatorScreen = new OperatorScreen(identity.EnvironmentManager, systemTray);
                operatorScreen.DataContext = operatorModel;
                operatorScreen.Show();
            }
            else
            {
                iw = new IdentityWindow(identity);
                iw.Show();
            }

            // The handler is attached before AutoLogin so a result raised during the call is not
            // missed.
            identity.LoginFinished += (s, e) =>
            {
                // The tray is created only for identities not in visible mode and only while none
                // exists yet.
                if (!identity.IsVisibleMode && systemTray == null)
                {
                    SafeInvoke.InvokeMethod(() =>
                    {
                        systemTray = new SystemTray();
                        systemTray.DataContext = identity;
                        systemTray.Show();

                        if (iw != null)
                        {
                            iw.SystemTray = systemTray;
                            // The identity window is minimized while shown in the taskbar, then
                            // removed from it, leaving the tray as its entry point.
                            iw.ShowInTaskbar = true;
                            iw.WindowState = WindowState.Minimized;
                            iw.ShowInTaskbar = false;
                        }
                    }, this);
                }
            };

            identity.AutoLogin();
        }
    }
}
#pragma warning restore CS1591
