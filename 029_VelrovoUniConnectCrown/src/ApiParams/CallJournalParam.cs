/*
 * Renders a call journal edit as a callJournalChanges element for a command request. Every value
 * is taken from the CallJournal object, which must be set before rendering.
 */
using System.Security;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class CallJournalParam : CommandParam
    {
        public CallJournal CallJournal { get; set; }

        internal override string GetCommandTagsXml()
        {
            // The call id and journal id are left out when null or empty, whereas details and
            // project code are written whenever they are non-null, even when empty.
            var callId = "";
            if (!string.IsNullOrEmpty(CallJournal.CallId))
            {
                callId = NullableStringXml(CallJournal.CallId, "callId");
            }

            var cjId = "";
            if (!string.IsNullOrEmpty(CallJournal.CallJournalId))
            {
                cjId = NullableStringXml(CallJournal.CallJournalId, "callJournalId");
            }

            // Text values are XML-escaped by NullableStringXml; the wrapper holds markup and is not.
            return $@"<callJournalChanges>
				{callId}
				{cjId}
				{NullableStringXml(CallJournal.Details, "details")}
				{NullableStringXml(CallJournal.ProjectCode, "projectCode")}</callJournalChanges>";
        }
    }
}
