namespace Velrovo.IXNERO.ChatBase.EventArgs;

/// <summary>
/// Event-arguments for entered text
/// </summary>
public class TextEnteredEventArgs : System.EventArgs {
    /// <summary>
    /// Gets or sets the entered text
    /// </summary>
    public string Text { get; set; }
}
