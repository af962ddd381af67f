/*
 * Code-behind for the PersonNew control; its constructor only loads the markup and adds no logic.
 */
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    ///     Interaction logic for PersonNew.xaml
    /// </summary>
    public partial class PersonNew : UserControl
    {
        public PersonNew()
        {
            InitializeComponent();
        }
    }
}
