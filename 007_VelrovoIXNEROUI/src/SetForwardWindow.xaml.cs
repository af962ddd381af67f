/*
 * Hosts the call forwarding settings window and returns no identity to its position-saving base
 * window.
 */
using System.Windows;
using Velrovo.IXNERO.BusinessLayer;

namespace Velrovo.IXNERO.UI
{
    /// <summary>
    /// Interaction logic for SetForwardWindow.xaml
    /// </summary>
    public partial class SetForwardWindow : PositionSaverWindow
    {
        public SetForwardWindow()
        {
            InitializeComponent();
        }

        protected override Identity FindIdentity()
        {
            return null;
        }
    }
}
