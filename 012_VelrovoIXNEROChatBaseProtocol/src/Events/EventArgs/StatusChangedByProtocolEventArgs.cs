using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;

/// <summary>
/// The EventArgs class for the StatusChangedByProtocol event.
/// </summary>
[Serializable]
public class StatusChangedByProtocolEventArgs
{
    /// <summary>
    /// The ID of the user whose status has been changed.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// The user's resource corresponding to the agent instance.
    /// </summary>
    public string Resource { get; set; }

    /// <summary>
    /// The status which has been applied.
    /// </summary>
	public IStatus Status { get; set; }

    /// <summary>
    /// Contains protocol specific information about the status changed event.
    /// </summary>
    public object? ProtocolSpecificArgs { get; set; }
}
