/*
 * Builds the call-history request body. After the inherited elements it adds optional start and
 * end time windows and a personal direction, each only when set.
 */
using Velrovo.UniConnect.Crown.ApiObjects;
using System;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class CallHistoryParam : TimecodedParam<CallHistoryList>
    {
        public sealed override string RequestTagName => "callHistory";

        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
        public DateTime? EndFrom { get; set; }
        public DateTime? EndTo { get; set; }
        public string PersonalDirection { get; set; }

        /// <summary>
        /// Times are converted to UTC and written in the round-trip "o" format; ToUniversalTime
        /// treats a value of kind Unspecified as local time.
        /// </summary>
        private string fromDateString => From.HasValue ? $"<from>{From.Value.ToUniversalTime().ToString("o")}</from>" : "";
        private string toDateString => To.HasValue ? $"<to>{To.Value.ToUniversalTime().ToString("o")}</to>" : "";
        private string endFromDateString => EndFrom.HasValue ? $"<endFrom>{EndFrom.Value.ToUniversalTime().ToString("o")}</endFrom>" : "";
        private string endToDateString => EndTo.HasValue ? $"<endTo>{EndTo.Value.ToUniversalTime().ToString("o")}</endTo>" : "";

        public override string ToStringXml()
        {
            // PersonalDirection is written as given. An empty string still produces an empty
            // element; only null omits it.
            string directionString = PersonalDirection != null ? $"<personalDirection>{PersonalDirection}</personalDirection>" : "";
            return $"{base.ToStringXml()}{fromDateString}{toDateString}{endFromDateString}{endToDateString}{directionString}";
        }
    }
}
