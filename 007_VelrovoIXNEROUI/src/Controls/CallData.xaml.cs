/*
 * Code-behind whose constructor only loads the XAML-defined content; the class adds no fields,
 * properties or handlers.
 */
namespace Velrovo.IXNERO.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using Velrovo.IXNERO.BusinessLayer;
    using Velrovo.IXNERO.BusinessLayer.Crown;
    using Velrovo.Platform.Toolbox;

    public partial class CallData : UserControl
    {
        public CallData()
        {
            InitializeComponent();
        }
    }
}
