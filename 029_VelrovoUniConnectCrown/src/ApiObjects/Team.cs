/*
 * One team read from tags: company id, a VoIP flag that TeamList uses to pick out VoIP teams, team
 * number, name, description, email, and the ids of its devices and persons.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class Team : IdObject
    {
        #region ApiObject Fields

        [ParsingTag("companyId")]
        public long CompanyId { get; set; }

        [ParsingTag("voipTeam")]
        public bool VoipTeam { get; set; }

        [ParsingTag("teamNumber")]
        public string TeamNumber { get; set; } = "";

        [ParsingTag("name")]
        public string Name { get; set; } = "";

        [ParsingTag("description")]
        public string Description { get; set; } = "";

        [ParsingTag("email")]
        public string EMail { get; set; } = "";

        [ParsingTag("deviceIds")]
        public List<long> DeviceIds { get; set; } = [];

        [ParsingTag("personIds")]
        public List<long> PersonIds { get; set; } = [];
        #endregion ApiObject Fields
    }
}
