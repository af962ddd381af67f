using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velrovo.Net.Services.CalendarService;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.ApiParams;
using Velrovo.UniConnect.Crown.CommandParams;
using Velrovo.UniConnect.Crown.Model.Json;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.UniConnect.Logging;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.BusinessLayer.Crown;

/// <summary>
/// Do-not-disturb of the logged-in person and of its routes, set through the phone-system
/// server's presence update and read back from its person and route presences. Presence changes
/// are collected for DNDHANDLING_MERGE_DELAY and then delivered at once: the state the getters
/// read and the events. An automatic source (the calendar) may set DND; only such an automatic
/// DND is cleared again by its source.
/// </summary>
public sealed class CrownDndHandling : IDndHandling, IDisposable
{
    private readonly CrownLists lists;
    private readonly Func<IEnumerable<long>> monitoredPersons;
    private readonly object locker = new();
    private readonly Timer mergeTimer;
    private bool deliveryPending;
    private bool ready;
    private bool disposed;

    // The delivered state.
    private Dictionary<long, bool> personDnd = new();
    private Dictionary<long, bool> routeDnd = new();
    private string forwardedNumber = "";
    private int reworkingSeconds;
    private List<PickupableCall> pickupableCalls = [];

    private ICalendarService calendar;

    public event EventHandler DndHandlingReady;
    public event EventHandler RoutePresenceChanged;
    public event EventHandler<PickupableCallEventArgs> PickupableCallsChanged;
    /// <summary>
    /// The remaining after-call work time of the person, in seconds (0: none).
    /// </summary>
    public event EventHandler<int> ReworkingTimeChanged;

    /// <summary>
    /// True while the person's DND is one an automatic source set.
    /// </summary>
    public bool IsAutomaticDND { get; private set; }

    /// <param name="monitoredPersons">The persons whose ringing calls may be picked up (the
    /// colleagues whose presence is watched).</param>
    public CrownDndHandling(CrownLists lists, Func<IEnumerable<long>> monitoredPersons)
    {
        this.lists = lists;
        this.monitoredPersons = monitoredPersons;
        mergeTimer = new Timer(_ => Deliver());
        lists.ListChanged += Lists_ListChanged;
    }

    private void Lists_ListChanged(object sender, ItemEventArgs<TimecodedList> e)
    {
        if (e.Item is PersonPresence || e.Item is RoutePresence)
        {
            ScheduleDelivery();
        }
    }

    /// <summary>
    /// Delivers the presences after the merge delay; changes arriving meanwhile go with them.
    /// </summary>
    internal void ScheduleDelivery()
    {
        lock (locker)
        {
            if (deliveryPending || disposed)
            {
                return;
            }
            deliveryPending = true;
            mergeTimer.Change(Timings.DNDHANDLING_MERGE_DELAY, Timeout.Infinite);
        }
    }

    private void Deliver()
    {
        var persons = lists.PersonPresences?.Presences ?? [];
        var routes = lists.RoutePresences?.Presences ?? [];
        var own = persons.FirstOrDefault(p => p.PersonId == lists.PersonId);
        var monitored = monitoredPersons().ToHashSet();
        var newPersonDnd = persons.GroupBy(p => p.PersonId).ToDictionary(g => g.Key, g => g.Last().Dnd ?? false);
        var newRouteDnd = routes.GroupBy(r => r.RouteId).ToDictionary(g => g.Key, g => g.Last().Dnd ?? false);
        var newForwardedNumber = own?.RedirectedToNumber ?? "";
        var newReworking = (int)Math.Ceiling((own?.BusyReworkingRemainMsecs ?? 0) / 1000.0);
        var newPickups = persons
            .Where(p => p.PersonId != lists.PersonId && monitored.Contains(p.PersonId) && p.PickupAllowed && p.PickupCall != null)
            .Select(p => new PickupableCall(p.PersonId, p.PickupCall.CallerNumber, p.PickupCall.CallId))
            .ToList();

        bool dndChanged, pickupsChanged, reworkingChanged, becameReady;
        lock (locker)
        {
            if (disposed)
            {
                return;
            }
            deliveryPending = false;
            bool ownDndBefore = personDnd.TryGetValue(lists.PersonId, out var before) && before;
            dndChanged = !SameDnd(personDnd, newPersonDnd) || !SameDnd(routeDnd, newRouteDnd) || forwardedNumber != newForwardedNumber;
            pickupsChanged = !pickupableCalls.Select(c => c.CallId).SequenceEqual(newPickups.Select(c => c.CallId));
            reworkingChanged = reworkingSeconds != newReworking;
            becameReady = !ready;
            personDnd = newPersonDnd;
            routeDnd = newRouteDnd;
            forwardedNumber = newForwardedNumber;
            reworkingSeconds = newReworking;
            pickupableCalls = newPickups;
            ready = true;
            // A DND that another client cleared is no longer the automatic one.
            if (ownDndBefore && !(newPersonDnd.TryGetValue(lists.PersonId, out var after) && after))
            {
                IsAutomaticDND = false;
            }
        }

        if (becameReady)
        {
            DndHandlingReady?.Invoke(this, EventArgs.Empty);
        }
        if (dndChanged)
        {
            RoutePresenceChanged?.Invoke(this, EventArgs.Empty);
        }
        if (pickupsChanged)
        {
            PickupableCallsChanged?.Invoke(this, new PickupableCallEventArgs(newPickups));
        }
        if (reworkingChanged)
        {
            ReworkingTimeChanged?.Invoke(this, newReworking);
        }
    }

    private static bool SameDnd(Dictionary<long, bool> a, Dictionary<long, bool> b) =>
        a.Count == b.Count && a.All(kv => b.TryGetValue(kv.Key, out var v) && v == kv.Value);

    public IDictionary<string, IRouteInfo> GetRoutes() => lists.OwnRoutes.ToDictionary(r => r.Id.ToString(), r => (IRouteInfo)r);

    /// <summary>
    /// Sets or clears the person's DND with the comment (null leaves the comment). An automatic
    /// source clears only the DND it set, and leaves a DND the user set by hand alone.
    /// </summary>
    public void SetPersonDnd(bool enable, string comment, object automaticSource)
    {
        bool automatic = automaticSource != null;
        lock (locker)
        {
            if (automatic && !IsAutomaticDND && (!enable || IsPersonDnd(null)))
            {
                Log.Info($"Automatic DND change skipped: enable={enable}; source={automaticSource.GetType().Name};", tag: Tag.Presence);
                return;
            }
        }
        Log.Info($"Setting person DND: enable={enable}; automatic={automatic};", tag: Tag.Presence);
        if (lists.SendOk(new PresenceUpdateRequest(new PresenceUpdateParam { PersonId = lists.PersonId, DndState = enable, Comment = comment })))
        {
            IsAutomaticDND = enable && automatic;
        }
    }

    public void SetRouteDnd(string routeId, bool isDnd)
    {
        Log.Info($"Setting route DND: route={routeId}; enable={isDnd};", tag: Tag.Presence);
        lists.SendOk(new PresenceUpdateRequest(new PresenceUpdateParam { PersonId = lists.PersonId, DndState = isDnd, RouteIds = new RouteIds(long.Parse(routeId)) }));
    }

    /// <summary>
    /// The DND of the person (null: the logged-in person) as last delivered.
    /// </summary>
    public bool IsPersonDnd(long? personId)
    {
        lock (locker)
        {
            return personDnd.TryGetValue(personId ?? lists.PersonId, out var dnd) && dnd;
        }
    }

    public bool IsRouteDnd(long routeId)
    {
        lock (locker)
        {
            return routeDnd.TryGetValue(routeId, out var dnd) && dnd;
        }
    }

    /// <summary>
    /// The number the person's calls are redirected to; empty when none.
    /// </summary>
    public string GetForwardedNumber()
    {
        lock (locker)
        {
            return forwardedNumber;
        }
    }

    /// <summary>
    /// Lets the calendar set DND while an appointment runs.
    /// </summary>
    internal void AttachCalendar(ICalendarService calendarService)
    {
        calendar = calendarService;
        calendar.AppointmentStarted += Calendar_AppointmentStarted;
        calendar.AppointmentEnded += Calendar_AppointmentEnded;
    }

    // The calendar service tells only the appointment's end, not its subject, so the comment stays
    // as it is.
    private void Calendar_AppointmentStarted(object sender, AppointmentStartedEventArgs e) => SetPersonDnd(true, null, sender);

    private void Calendar_AppointmentEnded(object sender, EventArgs e) => SetPersonDnd(false, null, sender);

    public void Dispose()
    {
        lock (locker)
        {
            disposed = true;
        }
        lists.ListChanged -= Lists_ListChanged;
        if (calendar != null)
        {
            calendar.AppointmentStarted -= Calendar_AppointmentStarted;
            calendar.AppointmentEnded -= Calendar_AppointmentEnded;
        }
        mergeTimer.Dispose();
    }
}
