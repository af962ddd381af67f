namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// The emojis of a chat window; choosing one hands its Unicode text to the view model.
/// </summary>
public partial class EmojiDrawer
{
    public EmojiDrawer()
    {
        InitializeComponent();
    }
}
