/*
 * Event arguments that carry one Team instance, set in the constructor and read-only afterwards.
 */
using System;

namespace Velrovo.Net.Services.TeamServices
{
    public class TeamEventArgs : EventArgs
    {
        public Team Team { get; private set; }

        public TeamEventArgs(Team team)
        {
            this.Team = team;
        }
    }
}
