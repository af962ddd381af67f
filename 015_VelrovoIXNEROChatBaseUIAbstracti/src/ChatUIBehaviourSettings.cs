namespace Velrovo.IXNERO.ChatBase.UI.Abstractions;

/// <summary>
/// Settings the host hands to the chat UI.
/// </summary>
public class ChatUIBehaviourSettings
{
    /// <summary>
    /// Path of the theme the chat windows and dialogs are styled with.
    /// </summary>
    public string ThemePath { get; set; }

    /// <summary>
    /// Whether a new message opens the window of its chat (the host's OpenWhenNewChat setting);
    /// when false the message only counts as unread in the overview.
    /// </summary>
    public bool OpenWhenNewChat { get; set; } = true;
}
