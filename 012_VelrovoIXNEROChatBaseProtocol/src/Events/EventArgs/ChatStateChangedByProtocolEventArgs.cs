using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;

/// <summary>
/// The EventArgs class for the ChatStateChanged event by protocol.
/// </summary>
[Serializable]
public class ChatStateChangedByProtocolEventArgs 
{
	/// <summary>
	/// The ID of the user whose chat state has been changed.
	/// </summary>
	public string ExternalId { get; set; }

	/// <summary>
	/// The state which has been applied.
	/// </summary>
	public ChatState State { get; set; }
}
