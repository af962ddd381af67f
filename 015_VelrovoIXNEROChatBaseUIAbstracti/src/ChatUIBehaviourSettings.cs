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
}
