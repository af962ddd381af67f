namespace Velrovo.IXNERO.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using Velrovo.IXNERO.BusinessLayer;
    using Velrovo.IXNERO.BusinessLayer.Crown;
    using Velrovo.IXNERO.BusinessLayer.Data;
    using Velrovo.IXNERO.Events.CallCenter;
    using Velrovo.IXNERO.Events.Identity;
    using Velrovo.Platform.Toolbox;
    using Velrovo.UniConnect.Crm.Data;
    using Velrovo.UniConnect.Crown.Data;
    using Velrovo.UniConnect.SearchEngine.Data.SearchResultElements;

    public partial class CallData : UserControl
    {
        /// <summary>
        /// Only loads its XAML, an empty grid; no bindings, handlers or data are set up here.
        /// </summary>
        public CallData()
        {
            InitializeComponent();
        }
    }
}
