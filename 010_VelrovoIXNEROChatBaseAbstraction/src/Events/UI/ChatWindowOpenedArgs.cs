namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.UI;

/// <summary>
/// Represents the event data for when a chat window is opened.
/// </summary>
/// <param name="Id">The identifier of the chat that was opened.</param>
public record ChatWindowOpenedArgs(string Id)
{ }
