using System.Windows;
using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls
{
    /// <summary>
    ///     Interaction logic for PersonImage.xaml
    /// </summary>
    public partial class PersonImage : UserControl
    {
        public PersonImage()
        {
            // Creates the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
