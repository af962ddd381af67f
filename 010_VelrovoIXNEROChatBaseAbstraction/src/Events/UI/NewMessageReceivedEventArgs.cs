/*
 * Immutable event payload carrying a chat identifier and a message identifier as strings.
 */
namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;

public record NewMessageReceivedEventArgs(string ChatId, string MessageId);
