using System.Security;

namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
///  <b>Command</b>
/// <para>Report a call problem. The report will be logged and sent by email.</para>
///   <list type="table">
///     <listheader>Response</listheader>
///     <item>
///       <term><see cref="HttpStatusCode.Accepted"/></term>
///       <description>Request accepted by the server</description>
///     </item>
///   </list>
/// </summary>

public class ProblemReportParam : CommandParam
{
    /// <summary>
    /// Each tag is left out when null, so an empty object sends nothing. The comment text is
    /// escaped, so free text may hold markup characters.
    /// </summary>
    internal override string GetCommandTagsXml() =>
        NullableStringXml(CallId, "callId") +
        NullableStringXml(Comment, "comment");

    /// <summary>callId - The id of the call having a problem.</summary>
    public string? CallId { get; set; }
    /// <summary>comment - A comment describing the problem in more detail.</summary>
    public string? Comment { get; set; }
}
