/*
 * Code-behind for a team entry; CallCenter sets its DataContext to a CallCenterTeam and handles
 * presses on it.
 */
namespace Velrovo.IXNERO.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using Velrovo.IXNERO.BusinessLayer.Crown;
    using Velrovo.Platform.Toolbox;

    public partial class CallCenterItem : UserControl
    {
        public CallCenterItem()
        {
            InitializeComponent();
        }
    }
}
