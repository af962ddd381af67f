/*
 * A timecoded list that collects the FaxOutgoingMessage children after parsing and appends further
 * ones when another object is merged in.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class FaxOutgoingMessageList : TimecodedList
    {
        public List<FaxOutgoingMessage> FaxOutgoingMessages { get; set; } = [];

        protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
        {
            base.ParseXml(xmlNode);
            FaxOutgoingMessages.AddRange(ChildObjects.OfType<FaxOutgoingMessage>());
            return this;
        }

        protected internal override void UnionWith(ApiObject other)
        {
            base.UnionWith(other);
            // Appends without removing duplicates, so the same message can appear twice.
            FaxOutgoingMessages.AddRange(other.ChildObjects.OfType<FaxOutgoingMessage>());
        }
    }
}
