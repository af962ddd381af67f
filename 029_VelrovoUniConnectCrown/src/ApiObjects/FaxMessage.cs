/*
 * Holds the details of one fax: ids, page counts, send time, device and error info. The base
 * parser fills it with no override, so SendTimeUnixTS keeps the raw number and gets no local-time
 * copy.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

public class FaxMessage : ApiObject
{
    [ParsingTag("faxMessageId", " ")]
    public long Id { get; set; }
    [ParsingTag("faxOutgoingMessageId", " ")]
    public long FaxOutgoingMessageId { get; set; }    
    /// <summary>
    /// int.Parse rejects values beyond the int range, which fails the whole parse.
    /// </summary>
    [ParsingTag("numPages", " ")]
    public int NumPages { get; set; }
    [ParsingTag("totalPages", " ")]
    public int TotalPages { get; set; }
    
    [ParsingTag("sendTime", " ")]
    public long SendTimeUnixTS { get; set; }
    [ParsingTag("faxDeviceId", " ")]
    public long FaxDeviceId { get; set; }
    [ParsingTag("success", " ")]
    public bool Success { get; set; }
    [ParsingTag("errorKey", " ")]
    public string ErrorKey { get; set; } = "";
    [ParsingTag("errorMessage", " ")]
    public string ErrorMessage { get; set; } = "";
}
