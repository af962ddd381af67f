/*
 * Collects Team children after parsing and keeps VoipTeams as the subset whose VoipTeam flag is
 * set. A merge appends the other object's teams, and its VoIP teams, to the matching lists,
 * duplicates included.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class TeamList : TimecodedList
    {
        public List<Team> Teams { get; set; } = [];
        public List<Team> VoipTeams { get; set; } = [];

        #region methods
        protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
        {
            base.ParseXml(xmlNode);
            Teams.AddRange(ChildObjects.OfType<Team>());
            VoipTeams.AddRange(Teams.Where(t => t.VoipTeam));
            return this;
        }

        protected internal override void UnionWith(ApiObject other)
        {
            base.UnionWith(other);
            Teams.AddRange(other.ChildObjects.OfType<Team>());
            VoipTeams.AddRange(other.ChildObjects.OfType<Team>().Where(t => t.VoipTeam));
        }
        #endregion methods
    }
}
