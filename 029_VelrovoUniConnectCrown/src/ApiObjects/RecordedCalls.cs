/*
 * One recorded call, with its id string and a duration in milliseconds, both read from tags.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class RecordedCalls : ApiObject
    {
        #region ApiObject Fields

        [ParsingTag("recoededCallId")]
        public string RecordedCallId { get; set; } = "";

        [ParsingTag("durationMsec")]
        public long DurationMsec { get; set; }
        #endregion ApiObject Fields
    }
}
