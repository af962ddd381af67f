using System.Windows;
using Velrovo.IXNERO.UI.ViewModels;

namespace Velrovo.IXNERO.UI;

/// <summary>
/// The pop-up offering a monitored colleague's ringing call for pick-up (PopupHandler places and
/// closes them); it closes itself when its view model asks to.
/// </summary>
public partial class CallPickupPopup : Window
{
    public CallPickupPopup()
    {
        InitializeComponent();
        DataContextChanged += (s, e) =>
        {
            if (e.NewValue is CallPickupPopupViewModel viewModel)
            {
                viewModel.RequestClose += (vs, ve) => Close();
            }
        };
    }
}
