/*
 * Presence of one person, adding the person id, the remaining busy-reworking time in milliseconds,
 * and a chat status and message. Through Presence<PersonPresence> it also collects nested
 * PersonPresence entries.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class PersonPresence : Presence<PersonPresence>
    {
        #region fields
        [ParsingTag("personId")]
        public long PersonId { get; set; }

        [ParsingTag("busyReworkingRemainMsecs")]
        public long? BusyReworkingRemainMsecs { get; set; }

        [ParsingTag("chatStatus")]
        public string ChatStatus { get; set; } = "";

        [ParsingTag("chatStatusMessage")]
        public string ChatStatusMessage { get; set; } = "";
        #endregion fields
    }
}
