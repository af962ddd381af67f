using System.Windows.Media;

namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels
{
    /// <summary>
    /// A message that is either sent or received, and that can contain emojis.
    /// </summary>
    public interface IMessageBubbleDataContext
    {
        string Content { get; set; }
        DateTime Timestamp { get; set; }
        /// <summary>
        /// Get-only and derived from Timestamp; messages sharing this string are grouped under one
        /// heading.
        /// </summary>
        string GroupTimeString { get; }
        /// <summary>
        /// Used to set the appearence based on the source of the message
        /// </summary>
        bool IsIncoming { get; set; }
        string SenderName { get; set; }
        string SenderExternalId { get; set; }
        /// <summary>
        /// Color used to tell senders apart, typically provided by the window's ColorPicker.
        /// </summary>
        Brush DisplayColor { get; set; }
    }
}
