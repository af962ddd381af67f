using System.Text;
using System.Windows.Controls;
using System.Windows.Documents;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Extensions;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// The message input: rich text in which emojis show as pictures that carry their Unicode text
/// in their Tag, so the message is sent as plain text with emojis.
/// </summary>
public class ChatTextBox : RichTextBox
{
    public ChatTextBox()
    {
        TextChanged += (_, _) => OnCurrentlyTyping?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raised on every change of the text.
    /// </summary>
    public event EventHandler OnCurrentlyTyping;

    /// <summary>
    /// The text to send: paragraphs joined by new lines, emoji pictures as their Unicode text.
    /// </summary>
    public string AsString()
    {
        var text = new StringBuilder();
        foreach (var paragraph in Document.Blocks.OfType<Paragraph>())
        {
            if (text.Length > 0)
            {
                text.Append(Environment.NewLine);
            }

            foreach (var inline in paragraph.Inlines)
            {
                text.Append(inline switch
                {
                    Run run => run.Text,
                    LineBreak => Environment.NewLine,
                    InlineUIContainer container => container.Tag as string,
                    _ => new TextRange(inline.ContentStart, inline.ContentEnd).Text
                });
            }
        }

        return text.ToString();
    }

    public void ClearContent()
    {
        Document.Blocks.Clear();
    }

    /// <summary>
    /// Inserts the emoji at the caret and turns the text into its sendable form, in which emojis
    /// show as pictures.
    /// </summary>
    public void AddEmoji(string unicode)
    {
        CaretPosition.InsertTextInRun(unicode);
        Document.RemoveNonSendable();
        CaretPosition = Document.ContentEnd;
        Focus();
    }
}
