/*
 * Shows a window for a ringing call that closes itself when the call is established or terminated,
 * or when it is no longer ringing at construction. Requests from the menu and the system tray
 * recentre the window in the work area, and these subscriptions are removed when the window
 * closes. The call is the data context and also supplies the identity used by the position-saving
 * base window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.IXNERO.UI.Controls;
using Velrovo.IXNERO.UI.ViewModels;
using Velrovo.Net.Services.TeamServices;
using Velrovo.Platform.Toolbox;

namespace Velrovo.IXNERO.UI
{
    /// <summary>
    /// Interaction logic for RingingScreen.xaml
    /// </summary>
    public partial class RingingScreen : PositionSaverWindow
    {
        public RingingScreen(IPhoneCall call, IActiveCallManager activeCallManager, AvatarCache<string> avatarCache, Action<IPhoneCall, TeamMember> forwardToTeammember, Action<IPhoneCall> initiateForward, Action<IPerson> openCRM, Action<IPerson> openCockpit, Action<IPerson> openZoho, Action<IPerson> openMobimed, MenuViewModel menuViewModel, SystemTray systemTray)
        {
            this.InitializeComponent();
            this.DataContext = call;
            // Any failure while wiring the call closes the window rather than leaving an
            // unattached ringing screen open.
            try
            {
                call.Established += (s, e) => SafeInvoke.InvokeMethod(() => this.Close(), this);
                call.Terminated += (s, e) => SafeInvoke.InvokeMethod(() => { try { this.Close(); } catch { } }, this);
                // Unsubscribing on Closed stops the long-lived menu and tray objects from keeping
                // this window alive.
                this.Closed += (s, e) =>
                {
                    menuViewModel.BringToview -= OnBringToView;
                    if (systemTray != null)
                        systemTray.BringToView -= OnBringToView;
                };
                menuViewModel.BringToview += OnBringToView;
                if (systemTray != null)
                {
                    systemTray.BringToView += OnBringToView;
                }
                this.Caller.ConnectTo(call, activeCallManager, avatarCache, forwardToTeammember, initiateForward, openCRM, openCockpit, openZoho, openMobimed);
                // Checked after subscribing, so a call that stopped ringing before this point
                // still closes the window.
                if (!call.IsRinging)
                    this.Close();
            }
            catch
            {
                this.Close();
            }
        }

        private void OnBringToView(object sender, EventArgs e)
        {
            BringToView();
        }

        private void BringToView()
        {
            var workingArea = SystemParameters.WorkArea;

            // Centres within the work area, for example (1920 - 400) / 2 + 0 = 760 for a 400-wide
            // window.
            this.Left = ((workingArea.Width - this.Width) / 2) + workingArea.Left;
            this.Top = ((workingArea.Height - this.Height) / 2) + workingArea.Top;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Clearing DataContext on closing releases the bindings to the call object.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            this.DataContext = null;
        }

        protected override Identity FindIdentity()
        {
            return ((IPhoneCall)this.DataContext).Account.Identity;
        }

        private void PositionSaverWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }
    }
}
