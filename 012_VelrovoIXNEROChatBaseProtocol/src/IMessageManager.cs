using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase.Protocol;


/// <summary>
/// Represents interface for messaging support of the protocol.
/// </summary>
public interface IMessageManager
{
    /// <summary>
    /// Tells whether the message being passed is a control message or not which includes app activity
    /// </summary>
    /// <param name="message">Message content</param>
    /// <returns>true if message is a control message, otherwise false</returns>
    bool IsControlMessage(string message);

    /// <summary>
    /// Returns a string to identify control message
    /// </summary>
    string GetControlMessage();

    /// <summary>
    /// Sends message to the chat server.
    /// </summary>
    /// <param name="message">The message to send.</param>
    void SendMessage(IMessage message);

    /// <summary>
    /// Gets all messages within a specific time range
    /// </summary>
    /// <param name="from">The date to start filtering from</param>
    /// <param name="to">The date till which messages should be filtered</param>
    /// <returns>Messages belonged to a period of dates including the edges</returns>
    Task<IEnumerable<IMessage>> GetAllMessages(DateTimeOffset from, DateTimeOffset to);

    /// <summary>
    /// Generates blank model for message for further population by third party users.
    /// </summary>
    /// <returns>Generated message.</returns>
    IMessage GenerateBlankMessageModel();

    /// <summary>
    /// Gets first message by date and time in a day.
    /// </summary>
    /// <param name="date">The date to get the first message for.</param>
    /// <returns>The first message in the day; null if there are no first message in the day.</returns>
    IMessage? GetFirstMessageByDate(DateTimeOffset date);
}
