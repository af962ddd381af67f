using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    /// A list item to use in the MultiSelectListView.
    /// </summary>
    public partial class MultiSelectListItem : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MultiSelectListItem()
        {
            // This control has no code-behind logic; its layout and bindings live in XAML.
            InitializeComponent();
        }
    }
}
