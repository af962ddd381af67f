/*
 * Holds an in-memory roster of protocol roster items keyed by each item's id, read through
 * RosterItems. LoadRoster fills it from the protocol and then publishes RosterAvailable. The
 * RosterUpdatedByProtocol subscription keeps it current afterwards: it adds or replaces one item,
 * or removes one item together with that contact's availability, and then publishes
 * PresenceChanged for that id.
 */
using System.Collections.Concurrent;
using Velrovo.IXNERO.ChatBase.Abstractions.Events;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.Args;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.Protocol;
using Velrovo.IXNERO.ChatBase.Protocol.Events;
using Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;
using Velrovo.IXNERO.Events;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.ChatBase.Services;

/// <summary>
/// Provides functionality for managing the roster service.
/// </summary>
public class RosterService : IRosterService {
    private readonly IContactService _contactService;
    private readonly IEventAggregator _eventAggregator;
    private readonly IProtocol _protocol;
    private readonly ConcurrentDictionary<string, IRosterItem> _rosterItems = [];

    public RosterService(
        IProtocol          protocol,
        IContactService    contactService,
        IEventAggregator   eventAggregator) {
        _protocol       = protocol ?? throw new ArgumentNullException(nameof(protocol));
        _contactService = contactService ?? throw new ArgumentNullException(nameof(contactService));
        _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

        eventAggregator.GetEvent<RosterUpdatedByProtocol>().Subscribe(OnRosterUpdatedByProtocol);
    }

    public IReadOnlyDictionary<string, IRosterItem> RosterItems => _rosterItems;

    public void LoadRoster() {
        IRoster roster = _protocol.GetRoster();
        if (roster == null) {
            Log.Error("Roster is null!", null, Tag.Chat);
            return;
        }

        // Clearing before the refill drops items missing from the new roster. A null roster
        // returns earlier and keeps the old entries.
        _rosterItems.Clear();
        foreach (IRosterItem rosterItem in roster) {
            // TryAdd keeps the first item when two items share an id.
            _rosterItems.TryAdd(rosterItem.GetId(), rosterItem);
        }

        Log.Debug($"Roster contains [{_rosterItems.Count}] items.", null, Tag.Chat);
        _eventAggregator.GetEvent<RosterAvailable>().Publish();
    }

    /// <summary>
    /// A null id is looked up as the empty string, and the id is lowercased first, so "A@B" is
    /// searched as "a@b".
    /// </summary>
    public bool IsOnRoster(string id) => _rosterItems.ContainsKey((id ?? string.Empty).ToLower());

    /// <summary>
    /// Deletes all Roster Items from the roster.
    /// </summary>
    public void ClearAllRosterItems() => _rosterItems.Clear();

    public void SetPresence(Available available, string message = null) {
        _protocol.PresenceManager.SetStatus(available, message);
    }

    private void OnRosterUpdatedByProtocol(RosterUpdatedByProtocolEventArgs obj) {
        if (obj == null) {
            return;
        }

        // A removed contact leaves the roster and loses its merged availability.
        if (obj.IsRemoved) {
            _rosterItems.TryRemove(obj.Item.GetId(), out _);
            _contactService.RemoveContactAvailabilityIfExists(obj.Item.GetId());
        } else {
            // The indexer adds a new item or replaces the stored item with the same id.
            _rosterItems[obj.Item.GetId()] = obj.Item;
        }

        // Publishes for both removals and updates, with only the id.
        _eventAggregator.GetEvent<PresenceChanged>().Publish(new ContactPresenceEventArgs(obj.Item.GetId()));
    }
}
