/*
 * Code-behind for ProfileShortcut; its constructor only loads the markup and adds no behaviour.
 */
using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaktionslogik für ProfileShortcut.xaml
    /// </summary>
    public partial class ProfileShortcut : UserControl
    {
        public ProfileShortcut()
        {
            InitializeComponent();
        }
    }
}
