/*
 * Describes forwarding that can nest, optionally keyed by route or device id. After parsing, its
 * children are split into nested ForwardList objects and Forward entries.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class ForwardList : ApiObject
    {
        [ParsingTag("routeId")]
        public long? RouteId { get; set; }

        [ParsingTag("deviceId")]
        public long? DeviceId { get; set; }
        public List<ForwardList> ForwardLists { get; private set; } = [];

        public List<Forward> Forwards { get; private set; } = [];

        protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
        {
            base.ParseXml(xmlNode);
            ForwardLists.AddRange(ChildObjects.OfType<ForwardList>());
            Forwards.AddRange(ChildObjects.OfType<Forward>());
            // An empty list is replaced by null, so after ParseXml callers must null-check
            // ForwardLists and Forwards.
            if (ForwardLists.Count == 0)
            {
                ForwardLists = null!;
            }
            if (Forwards.Count == 0)
            {
                Forwards = null!;
            }
            return this;
        }

        protected internal override void UnionWith(ApiObject other)
        {
            // After the base merge, any list that ParseXml set to null is recreated by ??= before
            // the other object's children are appended.
            base.UnionWith(other);
            (ForwardLists ??= []).AddRange(other.ChildObjects.OfType<ForwardList>());
            (Forwards ??= []).AddRange(other.ChildObjects.OfType<Forward>());
        }
    }
}
