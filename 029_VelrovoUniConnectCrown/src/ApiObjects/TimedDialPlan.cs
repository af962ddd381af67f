/*
 * One timed dial plan: weekday and holiday flags plus start and end dates and times as millisecond
 * Unix timestamps. ParseXml turns these timestamps into local DateTime values after the base
 * parse. TimedDialplans creates one plan per matching XML element.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class TimedDialPlan : ApiObject
    {
        #region ApiObject Fields
        /// <summary>
        /// These four values are untagged and are filled only in ParseXml; before that they stay
        /// DateTime.MinValue.
        /// </summary>
        public DateTime StartDateLocalTime { get; set; } = DateTime.MinValue;
        public DateTime EndDateLocalTime { get; set; } = DateTime.MinValue;
        public DateTime StartTimeLocalTime { get; set; } = DateTime.MinValue;
        public DateTime EndTimeLocalTime { get; set; } = DateTime.MinValue;
        [ParsingTag("dialplanId")]
        public long Id { get; set; }

        [ParsingTag("dayTypeMo")]
        public bool Monday { get; set; }

        [ParsingTag("dayTypeTu")]
        public bool Tuesday { get; set; }

        [ParsingTag("dayTypeWe")]
        public bool Wednesday { get; set; }

        [ParsingTag("dayTypeTh")]
        public bool Thursday { get; set; }

        [ParsingTag("dayTypeFr")]
        public bool Friday { get; set; }

        [ParsingTag("dayTypeSa")]
        public bool Saturday { get; set; }

        [ParsingTag("dayTypeSu")]
        public bool Sunday { get; set; }

        [ParsingTag("dayTypeHoliday")]
        public bool Holiday { get; set; }

        [ParsingTag("startDate")]
        public long StartDateUnixTS { get; set; }

        [ParsingTag("endDate")]
        public long EndDateUnixTS { get; set; }

        [ParsingTag("startTime")]
        public long StartTimeUnixTS { get; set; }

        [ParsingTag("endTime")]
        public long EndTimeUnixTS { get; set; }
        #endregion ApiObject Fields

        #region methods
        protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
        {
            base.ParseXml(xmlNode);
            // Each timestamp is read as milliseconds since the Unix epoch, converted to this
            // machine's zone, and stripped of its offset by .DateTime. The time-of-day fields go
            // through the same conversion as the dates, so 3600000 becomes one hour after the
            // epoch in UTC, expressed in local time.
            StartDateLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(StartDateUnixTS).ToLocalTime().DateTime;
            EndDateLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(EndDateUnixTS).ToLocalTime().DateTime;
            StartTimeLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(StartTimeUnixTS).ToLocalTime().DateTime;
            EndTimeLocalTime = DateTimeOffset.FromUnixTimeMilliseconds(EndTimeUnixTS).ToLocalTime().DateTime;
            return this;
        }
        #endregion methods
    }
}
