/*
 * Splits parsed route children into person routes and group routes; a child of neither type stays
 * only in ChildObjects. A merge appends the other object's routes of both kinds without removing
 * duplicates.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class RouteList : TimecodedList
    {
        public List<PersonRoute> PersonRoutes { get; set; } = [];
        public List<GroupRoute> GroupRoutes { get; set; } = [];

        #region methods
        protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
        {
            _ = base.ParseXml(xmlNode);
            PersonRoutes.AddRange(ChildObjects.OfType<PersonRoute>());
            GroupRoutes.AddRange(ChildObjects.OfType<GroupRoute>());
            return this;
        }

        protected internal override void UnionWith(ApiObject other)
        {
            base.UnionWith(other);
            PersonRoutes.AddRange(other.ChildObjects.OfType<PersonRoute>());
            GroupRoutes.AddRange(other.ChildObjects.OfType<GroupRoute>());
        }
        #endregion methods
    }
}
