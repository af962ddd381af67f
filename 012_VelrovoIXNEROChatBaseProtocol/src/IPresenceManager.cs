using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase.Protocol;

/// <summary>
/// Represents interface for presence support of the protocol.
/// </summary>
public interface IPresenceManager
{
    /// <summary>
    /// Determines whether the activity changed event by protocol is related to specific on the phone state or not.
    /// </summary>
    /// <param name="e">The event args pf the protocol event.</param>
    /// <returns>True if is, false if not.</returns>
    bool IsSpecificOnThePhone(Events.EventArgs.ActivityChangedByProtocolEventArgs e);

    /// <summary>
    /// Determines whether the current connection state of the instance is both or to based on the argument supplied.
    /// </summary>
    /// <param name="item">Roster item.</param>
    /// <returns>True if the current connection state is both or to, false if not.</returns>
    bool IsSubscriptionStateBothOrTo(object item);

    /// <summary>
    /// Sets presence status according to the cassette selected
    /// </summary>
    /// <param name="available">The availability to set</param>
    /// <param name="message">The message to set - cassette name is set by default</param>
    void SetStatus(Available available, string? message);
}
