using Sharp.Xmpp.Im;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Models;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Mappers;

/// <summary>
/// Wraps protocol roster types in the generic models.
/// </summary>
internal static class RosterMapper
{
    /// <summary> Maps an Xmpp <see cref="Roster"/> object to a <see cref="IRoster"/> object. </summary>
    /// <param name="roster">The Xmpp <see cref="Roster"/> object.</param>
    /// <returns>A generic <see cref="IRoster"/> object.</returns>
    public static IRoster MapToGenericRoster(this Roster roster)
    {
        return new XmppRoster(roster);
    }   

    /// <summary> Maps an Xmpp <see cref="RosterItem"/> object to a <see cref="IRosterItem"/> object. </summary>
    /// <param name="rosterItem">The Xmpp <see cref="RosterItem"/> object.</param>
    /// <returns>A generic <see cref="IRosterItem"/> object.</returns>
    public static IRosterItem MapToGenericRosterItem(this RosterItem rosterItem)
    {
        // Pending is copied once at mapping time; later changes on the protocol item are not
        // reflected.
        return new XmppRosterItem(rosterItem) { Pending = rosterItem.Pending };
    }
}
