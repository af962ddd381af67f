/*
 * A named group of team members in a tree, whose expanded state is saved on every change. The
 * favorites group stores it in the local FAVORITES_EXPANDED setting, while other groups send it to
 * the team service keyed by the group Name. The four-argument constructor writes the field
 * directly, so building a group from saved state does not save it again.
 */
using System.Collections.Generic;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.Net.Services.TeamServices;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public class TeamGroupViewModel : BindableBase, ITeamGroupViewModel, ITreeNode
    {
        private bool isExpanded;
        private readonly ITeamService teamService;


        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                isExpanded = value;
                // IsFavorite is read when the setter runs, so it must be set before IsExpanded
                // changes.
                if (IsFavorite)
                {
                    Settings.Instance.SetValue(Resources.Const.SettingNames.FAVORITES_EXPANDED, isExpanded, log: true);
                }
                else
                {
                    // The asynchronous call is not awaited, so the setter and its notification
                    // finish before the service does. Because the key is Name, renaming a group
                    // changes which entry is written.
                    teamService.SetExpandedStatesAsync(new Dictionary<string, ExpandedState> { { Name, value ? ExpandedState.Expanded : ExpandedState.Collapsed } });
                }
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public List<TeamMemberViewModel> TeamMembers { get; } = [];

        public bool IsFavorite { get; set; }

        private string name = "";

        public TeamGroupViewModel(ITeamService teamService)
        {
            this.teamService = teamService;
        }

        public TeamGroupViewModel(string groupName, bool isExpanded, bool isFavorite, ITeamService teamService) : this(teamService)
        {
            Name = groupName;
            // The field is assigned instead of the property to avoid persisting the state that was
            // just loaded.
            this.isExpanded = isExpanded;
            IsFavorite = isFavorite;
        }
    }
}
