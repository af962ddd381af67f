using System.Windows.Controls;

namespace Velrovo.IXNERO.UI.Controls;

/// <summary>
/// One voicemail in a list; everything is bound to its VoiceBoxItemViewModel.
/// </summary>
public partial class VoiceBoxItem : UserControl
{
    public VoiceBoxItem()
    {
        InitializeComponent();
    }
}
