using System.Windows;
using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls {
  /// <summary>
  /// Interaction logic for ContactDetailNumberNew.xaml
  /// </summary>
  public partial class ContactDetailNumberNew : UserControl {
    /// <summary>
    /// Loads the XAML only; this row has no code-behind logic.
    /// </summary>
    public ContactDetailNumberNew () {
      InitializeComponent ();
    }
  }
}
