using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;
using Velrovo.UniConnect.Crown.Model.Json;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.BusinessLayer.Crown;

/// <summary>
/// The logged-in person's routes and profiles on the phone-system server. A profile switch applies
/// the profile (its active route, DND, busy-while-talking and message); a route switch sets the
/// active route of the current profile.
/// </summary>
public sealed class CrownRoutes : IRouteHandling, IProfileHandling, ICallRecordingDetection, IDisposable
{
    private readonly CrownLists lists;
    private string currentProfileId;

    public event EventHandler RoutesChanged;
    public event EventHandler ProfilesChanged;

    public CrownRoutes(CrownLists lists)
    {
        this.lists = lists;
        lists.ListChanged += Lists_ListChanged;
    }

    private void Lists_ListChanged(object sender, ItemEventArgs<TimecodedList> e)
    {
        if (e.Item is RouteList)
        {
            RoutesChanged?.Invoke(this, EventArgs.Empty);
        }
        else if (e.Item is ProfileList)
        {
            ProfilesChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public IDictionary<string, IRouteInfo> GetRoutes() => lists.OwnRoutes.ToDictionary(r => r.Id.ToString(), r => (IRouteInfo)r);

    public bool IsOwnRoute(long routeId) => lists.OwnRoutes.Any(r => r.Id == routeId);

    public bool IsPersonRoute(long routeId) => lists.Routes?.PersonRoutes.Any(r => r.Id == routeId) ?? false;

    public IEnumerable<IProfileInfo> GetProfiles() => lists.Profiles?.Profiles.ToList() ?? [];

    /// <summary>
    /// The profile last switched to (at first the first profile); null without profiles.
    /// </summary>
    public Profile CurrentProfile
    {
        get
        {
            var profiles = lists.Profiles?.Profiles ?? [];
            return profiles.FirstOrDefault(p => p.Id == currentProfileId) ?? profiles.FirstOrDefault();
        }
    }

    /// <summary>
    /// The route the person's calls go to now: the active route of the current profile.
    /// </summary>
    public long? ActiveRouteId => CurrentProfile?.ActiveRouteId;

    public void SetProfile(string profileId)
    {
        var profile = lists.Profiles?.Profiles.FirstOrDefault(p => p.Id == profileId);
        if (profile == null)
        {
            Log.Warn($"Unknown profile: id=\"{profileId}\";", tag: Tag.Crown);
            return;
        }
        Log.Info($"Switching profile: id=\"{profileId}\";", tag: Tag.Crown);
        var update = new PresenceUpdateParam
        {
            PersonId = lists.PersonId,
            ProfileId = profile.Id,
            ActiveRouteId = profile.ActiveRouteId > 0 ? profile.ActiveRouteId : null,
            DndState = profile.Status?.Dnd,
            BusyWhileTalking = profile.Status?.BusyWhileTalking,
            Comment = profile.Status?.Message,
        };
        if (lists.SendOk(new PresenceUpdateRequest(update)))
        {
            currentProfileId = profile.Id;
        }
    }

    public void SetRoute(string routeId)
    {
        Log.Info($"Switching active route: id=\"{routeId}\";", tag: Tag.Crown);
        lists.SendOk(new PresenceUpdateRequest(new PresenceUpdateParam { PersonId = lists.PersonId, ProfileId = CurrentProfile?.Id, ActiveRouteId = long.Parse(routeId) }));
    }

    /// <summary>
    /// True when a call with the number is recorded automatically: the number reaches a route
    /// that starts recording by itself.
    /// </summary>
    public bool HasNumberRecording(string phoneNumber)
    {
        if (string.IsNullOrEmpty(phoneNumber))
        {
            return false;
        }
        var routes = (lists.Routes?.PersonRoutes.Cast<Route>() ?? []).Concat(lists.Routes?.GroupRoutes ?? []);
        return routes.Any(r => r.CallRecordingAutoStart
            && (r.InternalNumber == phoneNumber || r.Numbers.Split(' ', StringSplitOptions.RemoveEmptyEntries).Contains(phoneNumber)));
    }

    public void Dispose()
    {
        lists.ListChanged -= Lists_ListChanged;
    }
}
