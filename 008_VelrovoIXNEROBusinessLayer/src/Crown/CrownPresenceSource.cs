using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.Net.Services.PresenceService;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.IXNERO.BusinessLayer.Crown;

/// <summary>
/// The phone-system server's person presences as a presence source (019): for the monitored
/// persons it reports online, do-not-disturb, talking, ringing and redirected, with the DND
/// message as status message.
/// </summary>
public sealed class CrownPresenceSource : IPresenceSource, IDisposable
{
    /// <summary>
    /// The states this source knows; the presence service keeps the others from other sources.
    /// </summary>
    private const PresenceStates RELEVANT_STATES = PresenceStates.Online | PresenceStates.Dnd | PresenceStates.OnThePhone
        | PresenceStates.Ringing | PresenceStates.Redirected;

    private readonly CrownLists lists;
    private readonly HashSet<long> monitored = new();

    public event EventHandler<PresencesReceivedEventArgs> PresencesReceived;

    /// <summary>
    /// Raised when the monitored persons changed.
    /// </summary>
    internal event EventHandler MonitoringChanged;

    public CrownPresenceSource(CrownLists lists)
    {
        this.lists = lists;
        lists.ListChanged += Lists_ListChanged;
    }

    internal IEnumerable<long> MonitoredPersons
    {
        get
        {
            lock (monitored)
            {
                return monitored.ToList();
            }
        }
    }

    public void AddIdForMonitoring(IEnumerable<long> PersonIds)
    {
        lock (monitored)
        {
            monitored.UnionWith(PersonIds);
        }
        MonitoringChanged?.Invoke(this, EventArgs.Empty);
        Report(lists.PersonPresences, PersonIds.ToHashSet());
    }

    public void RemoveIdFromMonitoring(IEnumerable<long> PersonIds)
    {
        lock (monitored)
        {
            monitored.ExceptWith(PersonIds);
        }
        MonitoringChanged?.Invoke(this, EventArgs.Empty);
    }

    private void Lists_ListChanged(object sender, ItemEventArgs<TimecodedList> e)
    {
        if (e.Item is PersonPresence presences)
        {
            Report(presences, MonitoredPersons.ToHashSet());
        }
    }

    private void Report(PersonPresence presences, HashSet<long> persons)
    {
        var reported = (presences?.Presences ?? [])
            .Where(p => persons.Contains(p.PersonId))
            .GroupBy(p => p.PersonId)
            .ToDictionary(g => g.Key, g => new PresenceData { PresenceStates = ToStates(g.Last()), StatusMessage = g.Last().DndMessage ?? "" });
        if (reported.Count > 0)
        {
            PresencesReceived?.Invoke(this, new PresencesReceivedEventArgs(reported, RELEVANT_STATES, true));
        }
    }

    private static PresenceStates ToStates(PersonPresence p)
    {
        var states = PresenceStates.None;
        if (p.Online == true) states |= PresenceStates.Online;
        if (p.Dnd == true) states |= PresenceStates.Dnd;
        if (p.Talking == true) states |= PresenceStates.OnThePhone;
        if (p.Ringing == true) states |= PresenceStates.Ringing;
        if (p.Redirected == true) states |= PresenceStates.Redirected;
        return states;
    }

    public void Dispose()
    {
        lists.ListChanged -= Lists_ListChanged;
    }
}
