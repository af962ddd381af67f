using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.BusinessLayer.Crown;

/// <summary>
/// The call-centre (VoIP) teams of the logged-in person, booked in or out with the person's own
/// phone device, and the after-call work time.
/// </summary>
public sealed class CrownCallCenter : ICallCenterTeams, IDisposable
{
    private readonly CrownLists lists;
    private readonly object locker = new();
    private List<CallCenterTeam> teams = [];

    public event EventHandler TeamsChanged;
    public event EventHandler TeamBookStateChanged;

    public CrownCallCenter(CrownLists lists)
    {
        this.lists = lists;
        lists.ListChanged += Lists_ListChanged;
    }

    public List<CallCenterTeam> Teamlist
    {
        get
        {
            lock (locker)
            {
                return teams.ToList();
            }
        }
    }

    private void Lists_ListChanged(object sender, ItemEventArgs<TimecodedList> e)
    {
        if (e.Item is not TeamList && e.Item is not DeviceList)
        {
            return;
        }
        var device = lists.OwnDeviceId;
        var newTeams = (lists.Teams?.VoipTeams ?? [])
            .Select(t => new CallCenterTeam(t.Id, t.Name) { IsBookedIn = device != null && t.DeviceIds.Contains(device.Value) })
            .ToList();
        bool teamsChanged, bookingChanged;
        lock (locker)
        {
            teamsChanged = !teams.Select(t => (t.Id, t.Name)).SequenceEqual(newTeams.Select(t => (t.Id, t.Name)));
            bookingChanged = !teams.Select(t => t.IsBookedIn).SequenceEqual(newTeams.Select(t => t.IsBookedIn));
            teams = newTeams;
        }
        if (teamsChanged)
        {
            TeamsChanged?.Invoke(this, EventArgs.Empty);
        }
        else if (bookingChanged)
        {
            TeamBookStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public void BookTeam(CallCenterTeam team, bool bookIn)
    {
        var device = lists.OwnDeviceId;
        if (device == null)
        {
            Log.Warn("Team booking needs an own device; none is known.", tag: Tag.Crown);
            return;
        }
        Log.Info($"Booking team: team={team.Id}; device={device}; in={bookIn};", tag: Tag.Crown);
        lists.SendOk(new TeamBookingRequest(new TeamBookingParam { TeamId = team.Id, DeviceId = device, BookIn = bookIn }));
    }

    public void BookOutAll()
    {
        foreach (var team in Teamlist.Where(t => t.IsBookedIn))
        {
            BookTeam(team, false);
        }
    }

    /// <summary>
    /// Adds the given seconds to the remaining after-call work time; null (or no number) ends it.
    /// </summary>
    public void ExtendNBZ(string seconds)
    {
        long millis = long.TryParse(seconds, out var s) && s > 0 ? (lists.OwnPresence?.BusyReworkingRemainMsecs ?? 0) + s * 1000 : 0;
        Log.Info($"Setting after-call work time: millis={millis};", tag: Tag.Crown);
        lists.SendOk(new ReworkingTimeRequest(new ReworkingTimeParam { PersonId = lists.PersonId, TimeMillis = millis }));
    }

    public void Dispose()
    {
        lists.ListChanged -= Lists_ListChanged;
    }
}
