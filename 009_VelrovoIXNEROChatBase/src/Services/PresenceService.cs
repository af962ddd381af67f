using Velrovo.IXNERO.ChatBase.Abstractions;
using Velrovo.IXNERO.ChatBase.Abstractions.Events;
using Velrovo.IXNERO.ChatBase.Abstractions.Events.Args;
using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.Protocol;
using Velrovo.IXNERO.ChatBase.Protocol.Events;
using Velrovo.IXNERO.ChatBase.Protocol.Events.EventArgs;
using Velrovo.IXNERO.Events;

namespace Velrovo.IXNERO.ChatBase.Services;

/// <summary>
/// A service that provides methods for managing the presence and roster of contacts.
/// </summary>
public class PresenceService : IPresenceService {
    private readonly IContactService _contactService;
    private readonly IRosterService _rosterService;
    private readonly IExternalDelegates _externalDelegates;
    private readonly ISessionService _sessionService;
    private readonly IEventAggregator _eventAggregator;
    private readonly IProtocol _protocol;

    public PresenceService(
        IProtocol          protocol,
        IContactService    contactService,
        IRosterService     rosterService,
        IExternalDelegates externalDelegates,
        ISessionService    sessionService,
        IEventAggregator   eventAggregator) {
        _protocol          = protocol ?? throw new ArgumentNullException(nameof(protocol));
        _contactService    = contactService ?? throw new ArgumentNullException(nameof(contactService));
        _rosterService     = rosterService ?? throw new ArgumentNullException(nameof(rosterService));
        _externalDelegates = externalDelegates ?? throw new ArgumentNullException(nameof(externalDelegates));
        _sessionService    = sessionService ?? throw new ArgumentNullException(nameof(sessionService));
        _eventAggregator   = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

        // The handlers are subscribed at construction, so protocol status and activity updates are
        // merged from the moment the service exists.
        eventAggregator.GetEvent<ActivityChangedByProtocol>().Subscribe(OnActivityChangedByProtocol);
        eventAggregator.GetEvent<StatusChangedByProtocol>().Subscribe(OnStatusChangedByProtocol);
    }

    /// <summary>
    /// Sets the presence state.
    /// </summary>
    /// <param name="available">The presence state to be set.</param>
    /// <param name="message">The message to be set.</param>
    public void SetPresence(Available available, string message = null) {
        _protocol.PresenceManager.SetStatus(available, message);
    }

    /// <summary>
    /// Sets external presence information.
    /// </summary>
    /// <param name="id">The ID of the presence source or instance.</param>
    /// <param name="state">The external presence state.</param>
    public void SetExternalPresence(string id, ExternalPresenceStates state) {
        if (string.IsNullOrEmpty(id)) {
            return;
        }
        _eventAggregator.GetEvent<ExternalPresenceChanged>().Publish(new ExternalPresenceEventArgs(id, state));
    }

    /// <summary>
    /// Sets the status message for a given ID.
    /// </summary>
    /// <param name="id">The ID of the status message.</param>
    /// <param name="message">The status message to be set.</param>
    public void SetStatusMessage(string id, string message) {
        if (string.IsNullOrEmpty(id)) {
            return;
        }

        _eventAggregator.GetEvent<StatusMessageChanged>().Publish(new StatusMessageEventArgs(id, message));
    }

    /// <summary>
    /// Sets phone presence information.
    /// </summary>
    /// <param name="isOnThePhone">Flag indicating if the user is on the phone.</param>
    public void SetPhonePresence(bool isOnThePhone) {
        // The flag starts true only when the add-or-skip call returns true and the user is on the
        // phone. Otherwise only a real flip below marks a change.
        var hasChanged = _contactService.AddOrSkipContactAvailability(_sessionService.SessionId, new CumulatedAvailability()) && isOnThePhone;
        // This indexer read relies on the session entry existing once the add-or-skip call above
        // has run.
        CumulatedAvailability sessionAvailability = _contactService.ContactAvailabilities[_sessionService.SessionId];
        // Publishing only on a flip keeps repeated calls with the same value silent.
        if (sessionAvailability.IsOnThePhone != isOnThePhone) {
            sessionAvailability.IsOnThePhone = isOnThePhone;
            hasChanged = true;
        }

        if (hasChanged) {
            _eventAggregator.GetEvent<PresenceChanged>().Publish(new ContactPresenceEventArgs(_sessionService.SessionId, available: sessionAvailability.GetAvailability(), onthePhone: sessionAvailability.IsOnThePhone));
        }
    }

    /// <summary>
    /// Gets the presence state for a given ID from the Roster.
    /// </summary>
    /// <param name="id">The ID of the person.</param>
    /// <returns>The presence state of the person.</returns>
    public Available? GetPresenceState(string id) {
        // When the id is absent, TryGetValue leaves item null, so the overload falls back to null
        // or offline.
        _rosterService.RosterItems.TryGetValue(id, out IRosterItem item);

        return GetPresenceState(id, item);
    }

    /// <summary>
    /// Gets the presence state for a given ID and roster item.
    /// </summary>
    /// <param name="id">The ID of the person.</param>
    /// <param name="rosterItem">The roster item.</param>
    /// <returns>The presence state of the person.</returns>
    public Available? GetPresenceState(string id, IRosterItem rosterItem) {
        // Merged availability from status updates takes precedence over the roster.
        if (_contactService.ContactAvailabilities.ContainsKey(id)) {
            return _contactService.ContactAvailabilities[id].GetAvailability();
        }

        // A contact with a both or to subscription but no status received yet counts as offline.
        if (rosterItem != null && _protocol.PresenceManager.IsSubscriptionStateBothOrTo(rosterItem.ProtocolSpecificItem)) {
            return Available.Offline;
        }

        // This is null for Available?, meaning presence is unknown, for example when the id is not
        // on the roster.
        return default;
    }

    /// <summary>
    /// Gets the presence state for a given ID using external delegates.
    /// </summary>
    /// <param name="id">The ID of the person.</param>
    /// <returns>The presence state of the person.</returns>
    public ExternalPresenceStates GetPresence(string id) => _externalDelegates?.GetExternalPresence(id) ?? ExternalPresenceStates.None;

    /// <summary>
    /// Gets the status message for a given ID using external delegates.
    /// </summary>
    /// <param name="id">The ID of the person.</param>
    /// <returns>The status message of the person.</returns>
    public string GetStatusMessage(string id) => _externalDelegates?.GetStatusMessage(id) ?? string.Empty;

    private void OnStatusChangedByProtocol(StatusChangedByProtocolEventArgs obj) {
        // A null argument or a null Id throws, because the Id is the key for the availability map.
        var id = obj?.Id ?? throw new ArgumentNullException(nameof(obj.Id));
        var hasChanged = false;
        // For a known contact, one resource's status is merged into the others. The event fires
        // only when the combined availability changes.
        if (_contactService.ContactAvailabilities.TryGetValue(obj.Id, out CumulatedAvailability availability)) {
            Available oldAvailable = availability.GetAvailability();
            availability.AddState(obj.Resource, obj.Status);
            if (availability.GetAvailability() != oldAvailable) {
                hasChanged = true;
            }
        }
        else {
            // The first status for a contact always counts as a change, so listeners learn of
            // every new contact.
            availability = new CumulatedAvailability();
            availability.AddState(obj.Resource, obj.Status);
            _contactService.AddOrSkipContactAvailability(id, availability);
            hasChanged = true;
        }

        if (hasChanged) {
            _eventAggregator.GetEvent<PresenceChanged>().Publish(new ContactPresenceEventArgs(id, available: availability.GetAvailability(), onthePhone: availability.IsOnThePhone));
        }
    }

    private void OnActivityChangedByProtocol(ActivityChangedByProtocolEventArgs obj) {
        var isOnThePhone = _protocol.PresenceManager.IsSpecificOnThePhone(obj);
        // An unchanged phone state ends here without an event.
        if (_contactService.ContactAvailabilities.TryGetValue(obj.Id, out CumulatedAvailability availability) && availability.IsOnThePhone == isOnThePhone) {
            return;
        }

        // TryGetValue sets availability to null when the contact has no entry yet.
        if (availability == null) {
            availability = new CumulatedAvailability();
            _contactService.AddOrSkipContactAvailability(obj.Id, availability);
        }

        availability.IsOnThePhone = isOnThePhone;
        _eventAggregator.GetEvent<PresenceChanged>().Publish(new ContactPresenceEventArgs(obj.Id, available: availability.GetAvailability(), onthePhone: availability.IsOnThePhone));
    }
}
