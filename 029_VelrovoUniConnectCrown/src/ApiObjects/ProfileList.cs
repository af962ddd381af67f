/*
 * A timecoded list that keeps the parsed Profile children in Profiles; a merge appends the other
 * object's profiles, duplicates included.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class ProfileList : TimecodedList
    {
        public List<Profile> Profiles { get; set; } = [];

        #region methods
        protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
        {
            _ = base.ParseXml(xmlNode);

            Profiles.AddRange(ChildObjects.OfType<Profile>());
            return this;
        }

        protected internal override void UnionWith(ApiObject other)
        {
            base.UnionWith(other);
            Profiles.AddRange(other.ChildObjects.OfType<Profile>());
        }
        #endregion methods
    }
}
