/*
 * Code-behind for the PersonSlim control; the constructor only loads the markup, adding no
 * behaviour.
 */
using System.Windows.Controls;
using Velrovo.IXNERO.UI.ViewModels;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    ///     Interaction logic for PersonSlim.xaml
    /// </summary>
    public partial class PersonSlim : UserControl
    {
        public PersonSlim()
        {
            InitializeComponent();
        }
    }
}
