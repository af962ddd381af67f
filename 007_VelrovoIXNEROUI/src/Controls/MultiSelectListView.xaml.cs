using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// A list of check box item controls.
    /// </summary>
    public partial class MultiSelectListView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MultiSelectListView()
        {
            // This control has no code-behind logic; everything lives in its XAML.
            InitializeComponent();
        }
    }
}
