using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.UI.Command;
using Velrovo.Net.Services.TeamServices;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// The team of the main window as a tree: the favourites first, then one node per group; the
/// filter narrows the members by name. Presence of every shown member is monitored.
/// </summary>
public class TeamViewModel : BindableBase, ITeamViewModel
{
    private readonly Identity identity;
    private readonly IWindowControl windowControl;
    private readonly IAvatarCache<string> avatarCache = new AvatarCache<string>();
    private readonly Dictionary<long, TeamMemberViewModel> members = [];
    private List<TeamGroupViewModel> teamGroups = [];
    private string filterText = "";

    public TeamViewModel(Identity identity, IWindowControl windowControl)
    {
        this.identity = identity;
        this.windowControl = windowControl;
        ClearFilterCommand = new RelayCommand(() => FilterText = "");
        identity.TeamService.TeamUpdated += (s, e) => Build(e.Team);
        identity.TeamService.FavoriteStatesUpdated += (s, e) => Build(identity.TeamService.GetCurrentTeam());
        identity.PresenceService.PresenceChanged += (s, e) => UpdatePresence();
        Build(identity.TeamService.GetCurrentTeam());
    }

    public List<TeamGroupViewModel> TeamGroups => teamGroups;

    public string FilterText
    {
        get => filterText;
        set
        {
            filterText = value ?? "";
            OnPropertyChanged(nameof(FilterText));
            Group();
        }
    }

    public RelayCommand ClearFilterCommand { get; }

    private void Build(Team team)
    {
        var favorites = identity.TeamService.GetFavoriteStates();
        lock (members)
        {
            members.Clear();
            foreach (var member in team.TeamMembers.Where(m => m.Visible).OrderBy(m => m.FirstName + " " + m.LastName))
            {
                favorites.TryGetValue(member.TeamMemberId, out bool isFavorite);
                var viewModel = new TeamMemberViewModel(member, isFavorite, identity.TeamService, identity, identity, identity, identity.EnvironmentManager,
                    windowControl, identity.CallRecordingDetection, identity.CallHistory, identity, avatarCache, identity.UserSettings, identity.RoutesManager, identity.SetForward);
                if (!string.IsNullOrEmpty(member.RemoteAvatarId))
                {
                    viewModel.Avatar = avatarCache.Cache(member.RemoteAvatarId, member.Avatar);
                }
                members[member.TeamMemberId] = viewModel;
            }
            identity.PresenceService.AddIdsForMonitoring(members.Values.Where(m => m.CrownId.HasValue).Select(m => m.CrownId.Value).ToList());
        }
        UpdatePresence();
        Group();
    }

    private void UpdatePresence()
    {
        lock (members)
        {
            foreach (var member in members.Values.Where(m => m.CrownId.HasValue))
            {
                member.SetPresence(identity.PresenceService.GetPresenceStates(member.CrownId.Value));
                member.IsCallReminderSet = identity.HasCallReminder(member.CrownId.Value);
                member.ReevaluateButtonEnabledState();
            }
        }
    }

    private void Group()
    {
        var expanded = identity.TeamService.GetExpandedStates();
        var groups = new List<TeamGroupViewModel>();
        lock (members)
        {
            var shown = members.Where(m => filterText.Length == 0 || m.Value.DisplayName.Contains(filterText, StringComparison.OrdinalIgnoreCase)).ToList();
            var favorites = new TeamGroupViewModel(Properties.Resources.Favourites, Settings.Instance.GetBool(SettingNames.FAVORITES_EXPANDED, true), true, identity.TeamService);
            favorites.TeamMembers.AddRange(shown.Select(m => m.Value).Where(m => m.IsFavorite));
            groups.Add(favorites);
            foreach (var groupName in identity.TeamService.GetCurrentTeam().GroupNames.OrderBy(g => g))
            {
                expanded.TryGetValue(groupName, out var state);
                var group = new TeamGroupViewModel(groupName, state == ExpandedState.Expanded, false, identity.TeamService);
                var names = identity.TeamService.GetCurrentTeam().GetGroupMembers(groupName)?.Select(m => m.TeamMemberId).ToHashSet() ?? [];
                group.TeamMembers.AddRange(shown.Where(m => names.Contains(m.Key)).Select(m => m.Value));
                groups.Add(group);
            }
        }
        teamGroups = groups;
        OnPropertyChanged(nameof(TeamGroups));
    }
}
