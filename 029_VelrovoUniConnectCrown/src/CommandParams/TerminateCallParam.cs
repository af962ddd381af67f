namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
/// Terminate a call.
/// </summary>
public class TerminateCallParam : CommandParam
{
    /// <summary>
    /// A null CallId gives an empty string, so no tags are sent.
    /// </summary>
    internal override string GetCommandTagsXml() => NullableStringXml(CallId, "callId") ?? "";

    /// <summary>callId - The call to terminate.</summary>
    public string? CallId { get; set; }
}
