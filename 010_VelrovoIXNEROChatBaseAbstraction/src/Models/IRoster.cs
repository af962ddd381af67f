using System.Collections.Generic;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Models
{
    /// <summary>
    /// The contact list of the connected account.
    /// </summary>
    public interface IRoster : IEnumerable<IRosterItem>
    {
    }

    /// <summary>
    /// One contact of the roster; ProtocolSpecificItem is the protocol's own item.
    /// </summary>
    public interface IRosterItem
    {
        object ProtocolSpecificItem { get; }
        string GetId();
        bool Pending { get; set; }
    }
}
