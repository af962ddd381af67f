/*
 * Carries one forwarding entry: a time in milliseconds, a type, a target and a target number, each
 * read from the tag of the same name.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    [  ParsingTag("forwards")]
    public class Forward : ApiObject
    {
        [ParsingTag("timeMsecs")]
        public long TimeMsecs { get; set; }

        [ParsingTag("type")]
        public string Type { get; set; } = "";

        [ParsingTag("target")]
        public string Target { get; set; } = "";

        [ParsingTag("targetNumber")]
        public string TargetNumber { get; set; } = "";
    }
}
