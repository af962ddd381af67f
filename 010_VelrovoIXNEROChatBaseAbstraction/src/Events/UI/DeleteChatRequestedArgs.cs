/*
 * Immutable event payload with a single chat identifier; records compare by value.
 */
namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;

public record DeleteChatRequestedArgs(string ChatId);
