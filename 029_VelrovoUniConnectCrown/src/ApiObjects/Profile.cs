/*
 * A user profile read from tags: ids, name, icon, quick dial, active route, push chat status,
 * dial-out settings and an optional status object. After the base parse, RouteStatus and
 * RouteDeviceStatus children are copied into their own lists. Merging another object appends its
 * children of those same two types.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class Profile : ApiObject, Model.Json.IProfileInfo
    {
        #region ApiObject Fields

        /// <summary>
        /// Id is a string, while OriginalId is numeric and comes from a separate tag.
        /// </summary>
        [ParsingTag("id")]
        public string Id { get; set; } = "";

        [ParsingTag("originalId")]
        public long OriginalId { get; set; }

        [ParsingTag("modified")]
        public bool Modified { get; set; }

        [ParsingTag("name")]
        public string Name { get; set; } = "";

        [ParsingTag("icon")]
        public string Icon { get; set; } = "";

        [ParsingTag("quickdial")]
        public string Quickdial { get; set; } = "";

        [ParsingTag("activeRouteId")]
        public long ActiveRouteId { get; set; }

        [ParsingTag("pushChatStatus")]
        public string PushChatStatus { get; set; } = "";

        [ParsingTag("pushChatStatusMessage")]
        public string PushChatStatusMessage { get; set; } = "";

        [ParsingTag("dialoutDeviceId")]
        public long DialoutDeviceId { get; set; }

        [ParsingTag("dialoutNumber")]
        public string DialoutNumber { get; set; } = "";

        [ParsingTag("dialoutNumberActive")]
        public bool? DialoutNumberActive { get; set; }

        [ParsingTag("status")]
        public ProfileStatus? Status { get; set; }
        /// <summary>
        /// These two lists are untagged and are filled only from ChildObjects in ParseXml and
        /// UnionWith.
        /// </summary>
        public List<RouteStatus> RouteStatus { get; set; } = [];
        public List<RouteDeviceStatus> RouteDeviceStatus { get; set; } = [];

        #endregion ApiObject Fields

        #region methods

        protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
        {
            _ = base.ParseXml(xmlNode);
            // Both lists read the same ChildObjects, but the two types are unrelated, so no child
            // lands in both.
            RouteStatus.AddRange(ChildObjects.OfType<RouteStatus>());
            RouteDeviceStatus.AddRange(ChildObjects.OfType<RouteDeviceStatus>());
            return this;
        }

        protected internal override void UnionWith(ApiObject other)
        {
            base.UnionWith(other);
            // Appends without removing duplicates, so merging the same object twice adds its
            // statuses twice.
            RouteStatus.AddRange(other.ChildObjects.OfType<RouteStatus>());
            RouteDeviceStatus.AddRange(other.ChildObjects.OfType<RouteDeviceStatus>());
        }
        #endregion methods
    }
}
