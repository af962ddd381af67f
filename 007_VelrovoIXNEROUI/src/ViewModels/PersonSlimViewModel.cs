/*
 * Lightweight view of a TeamMember that exposes its names and a click command passing the member
 * to the selection callback. The avatar is loaded in the background only when the member has a
 * non-blank remote avatar id and a cache is supplied; otherwise Avatar stays null.
 */
using System;
using System.Threading.Tasks;
using Velrovo.IXNERO.UI.Command;
using Velrovo.Net.Services.TeamServices;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public class PersonSlimViewModel : PersonDisplayViewModel
    {
        private readonly TeamMember teamMember;

        private readonly Action<TeamMember> selectionCallback;

        public RelayCommand PersonClicked { get; private set; }

        public string FirstName { get { return teamMember.FirstName; } }

        public string LastName { get { return teamMember.LastName; } }

        public PersonSlimViewModel(TeamMember teamMember, IAvatarCache<string> avatarCache, Action<TeamMember> selectionCallback)
        {
            this.teamMember = teamMember;

            this.selectionCallback = selectionCallback;

            if (!string.IsNullOrWhiteSpace(teamMember.RemoteAvatarId) && avatarCache != null)
            {
                // This runs on a thread-pool thread, so the constructor returns before Avatar is
                // set. Avatar is then assigned off the UI thread, under the base class's lock.
                Task.Run(() => Avatar = avatarCache.Cache(teamMember.RemoteAvatarId, teamMember.Avatar));
            }

            PersonClicked = new RelayCommand(ExecuteCommand);
        }

        private void ExecuteCommand()
        {
            // With a null callback, clicking does nothing.
            selectionCallback?.Invoke(teamMember);
        }
    }
}
