using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// Interaction logic for MenuView.xaml
    /// </summary>
    public partial class MenuView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MenuView()
        {
            // This control has no code-behind logic; everything lives in its XAML.
            InitializeComponent();   
        }
    }
}
