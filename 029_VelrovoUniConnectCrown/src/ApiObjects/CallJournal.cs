/*
 * Holds one call journal entry. All four fields are stored as raw InnerText, and an absent element
 * leaves its empty default.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

public class CallJournal:ApiObject
{
    [ParsingTag("callJournalId", " ")]
    public string CallJournalId { get; set; }= "";
    [ParsingTag("callId", " ")]
    public string CallId { get; set; }= "";
    [ParsingTag("details", " ")]
    public string Details { get; set; }= "";
    [ParsingTag("projectCode", " ")]
    public string ProjectCode { get; set; }= "";
}
