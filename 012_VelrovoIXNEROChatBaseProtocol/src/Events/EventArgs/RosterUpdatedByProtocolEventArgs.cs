using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;

/// <summary>
/// The EventArgs class for the RosterUpdatedByProtocol event.
/// </summary>
[Serializable]
public class RosterUpdatedByProtocolEventArgs 
{
    /// <summary>
    /// Gets/sets the roster item instance.
    /// </summary>
    public IRosterItem Item { get; set; }

    /// <summary>
    /// Gets/sets flag indicating whether the roster item has been removed.
    /// </summary>
    public bool IsRemoved { get; set; }
}
