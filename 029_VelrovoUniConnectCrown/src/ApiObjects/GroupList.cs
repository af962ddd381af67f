/*
 * Collects Group children after parsing and keeps a second list that holds only the groups flagged
 * for instant messaging.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class GroupList : TimecodedList
    {
        public List<Group> Groups { get; set; } = [];
        public List<Group> InstantMessagingGroups { get; set; } = [];

        #region methods
        protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
        {
            base.ParseXml(xmlNode);
            Groups.AddRange(ChildObjects.OfType<Group>());
            // InstantMessagingGroups holds a filtered subset of the same Group instances as
            // Groups.
            InstantMessagingGroups.AddRange(Groups.Where(g => g.InstantMessagingGroup));
            return this;
        }

        protected internal override void UnionWith(ApiObject other)
        {
            base.UnionWith(other);
            Groups.AddRange(other.ChildObjects.OfType<Group>());
            // The filter runs on the other object's children rather than on Groups, so only the
            // newly added groups are considered; duplicates are not removed.
            InstantMessagingGroups.AddRange(other.ChildObjects.OfType<Group>().Where(g => g.InstantMessagingGroup));
        }
        #endregion methods
    }
}
