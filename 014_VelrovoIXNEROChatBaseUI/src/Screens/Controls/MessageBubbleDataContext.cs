using System.Windows.Media;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.ChatBase.UI.Properties;

namespace Velrovo.IXNERO.ChatBase.UI.Screens.Controls;

/// <summary>
/// One message in the chat history.
/// </summary>
public class MessageBubbleDataContext : IMessageBubbleDataContext
{
    public string Content { get; set; }
    public DateTime Timestamp { get; set; }

    /// <summary>
    /// "Today", "Yesterday" or the short date of the message.
    /// </summary>
    public string GroupTimeString =>
        Timestamp.Date == DateTime.Today ? Resources.Today
        : Timestamp.Date == DateTime.Today.AddDays(-1) ? Resources.Yesterday
        : Timestamp.ToShortDateString();

    public bool IsIncoming { get; set; }
    public string SenderName { get; set; }
    public string SenderExternalId { get; set; }
    public Brush DisplayColor { get; set; }
}
