namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;

/// <summary>
/// Represents the event data for when a group member is added or removed.
/// </summary>
/// <param name="ChatId">The identifier of the chat where the member change occurred.</param>
public record GroupsMemberChangedEventArgs(string ChatId)
{ }
