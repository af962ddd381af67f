/*
 * Holds one outgoing fax record read from XML tags. After the base parse, it turns its two
 * millisecond Unix timestamps into local DateTime values.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class FaxOutgoingMessage : ApiObject
    {
        [ParsingTag("faxOutgoingMessageId")]
        public long Id { get; set; }

        /// <summary>
        /// These two values are not tagged and are set only in ParseXml; until then they stay
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CreateTimeLocalTime { get; set; } = DateTime.MinValue;
        public DateTime SendTimeLocalTime { get; set; } = DateTime.MinValue;

        [ParsingTag("createTime")]
        public long CreateTimeUnixTS { get; set; }

        [ParsingTag("sendTime")]
        public long SendTimeUnixTS { get; set; }

        [ParsingTag("trycount")]
        public int TryCount { get; set; }

        [ParsingTag("targetNumber")]
        public string TargetNumber { get; set; } = "";

        [ParsingTag("faxDeviceId")]
        public long FaxDeviceId { get; set; }

        [ParsingTag("stateOutgoingMessage")]
        public int StateOutgoingMessage { get; set; }

        [ParsingTag("stateTransmission")]
        public int StateTransmission { get; set; }

        [ParsingTag("errorKey")]
        public string ErrorKey { get; set; } = "";

        [ParsingTag("errorMessage")]
        public string ErrorMessage { get; set; } = "";

        protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
        {
            base.ParseXml(xmlNode);
            // Each tag value is milliseconds since the Unix epoch, so 1500 becomes 1.5 seconds
            // after the epoch in UTC. That instant is shifted to this machine's zone, and
            // .DateTime drops the offset. A timestamp of 0 gives the epoch, not MinValue.
            CreateTimeLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(CreateTimeUnixTS).ToLocalTime().DateTime;
            SendTimeLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(SendTimeUnixTS).ToLocalTime().DateTime;
            return this;
        }
    }
}
