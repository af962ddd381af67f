namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// Add-partner and leave-group buttons of a chat window, bound to its view model's commands.
/// </summary>
public partial class GroupChatButtons
{
    public GroupChatButtons()
    {
        InitializeComponent();
    }
}
