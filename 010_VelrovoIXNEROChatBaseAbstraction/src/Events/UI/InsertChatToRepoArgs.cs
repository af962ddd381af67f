/*
 * Immutable event payload holding a single identifier string, compared by value.
 */
namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;

public record InsertChatToRepoArgs(string Id);
