using Sharp.Xmpp.Im;
using System;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Models;

/// <summary> Xmpp roster item </summary>
public class XmppRosterItem : IRosterItem
{
    /// <summary> Initializes a new instance of the <see cref="XmppRosterItem"/> class. </summary>
    /// <param name="rosterItem">Xmpp roster item</param>
    /// <exception cref="ArgumentNullException">if roster item is null</exception>
    public XmppRosterItem(RosterItem rosterItem)
    {
        // Pending is not copied from the wrapped item here; the mapper sets it after construction.
        RosterItem = rosterItem ?? throw new ArgumentNullException(nameof(rosterItem));
    }

    /// <summary> Gets the underlying object </summary>
    internal RosterItem RosterItem { get; }

    /// <summary> Gets the underlying roster item </summary>
    public object ProtocolSpecificItem => RosterItem;

    /// <summary> Gets the jabber id of the roster item </summary>
    /// <returns>The jabber id as string</returns>
    public string GetId()
    {
        // Returns the full jid text as held by the roster item, without lowercasing or stripping
        // the resource.
        return RosterItem.Jid.ToString()!;
    }

    /// <summary>Gets or sets a value indicating whether the roster item is pending to authorisation request</summary>
    public bool Pending { get; set; }
}
