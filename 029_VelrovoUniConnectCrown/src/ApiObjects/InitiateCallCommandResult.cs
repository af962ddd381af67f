/*
 * Result of a call-initiation command. It adds the caller route id, the call id, the caller number
 * and display text, and the callee number to the CommandResult fields.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class InitiateCallCommandResult : CommandResult
    {
        [ParsingTag("callerRoute")]
        public long CallerRoute { get; set; }

        [ParsingTag("callId")]
        public string CallId { get; set; } = "";

        [ParsingTag("callerNumber")]
        public string CallerNumber { get; set; } = "";

        [ParsingTag("callerDisplay")]
        public string CallerDisplay { get; set; } = "";

        [ParsingTag("calleeNumber")]
        public string CalleeNumber { get; set; } = "";
    }
}
