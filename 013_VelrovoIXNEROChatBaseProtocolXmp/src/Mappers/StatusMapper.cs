using Sharp.Xmpp.Im;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Models;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Mappers;

internal static class StatusMapper
{
    /// <summary> Maps an Xmpp <see cref="Availability"/> enum to a <see cref="Available"/> enum. </summary>
    /// <param name="availability">Xmpp availability</param>
    /// <returns>Generic availability</returns>
    public static Available MapToGenericAvailability(Availability availability)
    {
        // Unavailable maps to None; any other unlisted value falls to Unknown.
        return availability switch
        {
            Availability.Available => Available.Online,
            Availability.Away => Available.Away,
            Availability.Chat => Available.Chat,
            Availability.Dnd => Available.Dnd,
            Availability.Xa => Available.Xa,
            Availability.Unavailable => Available.None,
            _ => Available.Unknown
        };
    }

    /// <summary> Maps an Xmpp <see cref="Status"/> object to a <see cref="IStatus"/> object. </summary>
    /// <param name="status">The Xmpp <see cref="Status"/> object.</param>
    /// <returns>A generic <see cref="IStatus"/> object.</returns>
    public static IStatus MapToGenericStatus(this Status status)
    {
        // Wraps without copying, so later availability reads see the current protocol status.
        return new XmppStatus(status);
    }
}
