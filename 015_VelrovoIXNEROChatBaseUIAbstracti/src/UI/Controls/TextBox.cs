namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.UI.Controls;

/// <summary>
/// The text box the chat dialogs use; it keeps the stock text box behaviour.
/// </summary>
public class TextBox : System.Windows.Controls.TextBox
{
}
