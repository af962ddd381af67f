/*
 * Requests the team list. After the inherited elements it adds onlyVoipTeams, as lowercase true or
 * false, only when the flag has a value.
 */
using System;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class TeamParam : TimecodedParam<TeamList>
    {
        public sealed override string RequestTagName => "teamList";
        public bool? OnlyVoipTeams { get; set; }
		private string onlyVoipTeamsString => OnlyVoipTeams.HasValue ? $"<onlyVoipTeams>{OnlyVoipTeams.ToString().ToLower()}</onlyVoipTeams>" : "";
		public override string ToStringXml() => base.ToStringXml() + onlyVoipTeamsString;
	}
}
