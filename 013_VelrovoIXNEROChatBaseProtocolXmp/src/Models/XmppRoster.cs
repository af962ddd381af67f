using Sharp.Xmpp.Im;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Mappers;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Models;

/// <summary> Xmpp roster </summary>
public class XmppRoster : IRoster
{
    private readonly IEnumerable<IRosterItem> _rosterItems;

    /// <summary> Initializes a new instance of the <see cref="XmppRoster"/> class. </summary>
    /// <param name="roster">Xmpp roster</param>
    /// <exception cref="ArgumentNullException"></exception>
    public XmppRoster(Roster roster)
    {
        Roster = roster ?? throw new ArgumentNullException(nameof(roster));
        // The projection is lazy, so each enumeration creates fresh roster item wrappers and
        // reflects the current contents of the underlying roster.
        _rosterItems = Roster.Select(RosterMapper.MapToGenericRosterItem);
    }

    /// <summary> Gets the underlying object </summary>
    internal Roster Roster { get; }

    /// <summary>
    /// Enumerates generic items that wrap the protocol roster items.
    /// </summary>
    public IEnumerator<IRosterItem> GetEnumerator()
    {
        return _rosterItems.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
