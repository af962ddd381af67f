/*
 * One group read from tags: its company id, its name, and a flag that GroupList uses to pick out
 * instant messaging groups.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class Group : IdObject
    {
        #region ApiObject Fields

        [ParsingTag("companyId")]
        public long CompanyId { get; set; }

        [ParsingTag("instantMessagingGroup")]
        public bool InstantMessagingGroup { get; set; }

        [ParsingTag("name")]
        public string Name { get; set; } = "";
        #endregion ApiObject Fields
    }
}
