namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
///  <b>Command</b>
/// <para>Request the system to merge two calls.</para>
/// </summary>
public class MergeCallsParam : CommandParam
{
    /// <summary>
    /// Unlike connect, no person ids are sent here. All fields are nullable and are left out when
    /// null, so the forward flags are sent only when set explicitly.
    /// </summary>
    internal override string GetCommandTagsXml() =>
        $@"
				{NullableStringXml(ACallId, "aCallId")}{NullableStringXml(AForwardCallee, "aForwardCallee")}{NullableStringXml(ADeviceId, "aDeviceId")}
				{NullableStringXml(BCallId, "bCallId")}{NullableStringXml(BForwardCallee, "bForwardCallee")}{NullableStringXml(BDeviceId, "bDeviceId")}";

    /// <summary>aCallId -   The id of the first call to connect.</summary>
    public string? ACallId { get; set; }
    /// <summary> aForwardCallee - An optional flag (default true) specifying whether the A parti should forward the call.</summary>
    public bool? AForwardCallee { get; set; }
    /// <summary> aDeviceId - [required if aCallId or aPersonId not supplied] Optional device id to identify the A party to connect to.</summary>
    public long? ADeviceId { get; set; }
    /// <summary> bCallId -  [required if bDeviceId or bPersonId not supplied] The id of the second call to connect.</summary>
    public string? BCallId { get; set; }
    /// <summary>bForwardCallee - An optional flag (default true) specifying whether the B party should forward the call. This can be overridden by the dialplan.</summary>
    public bool? BForwardCallee { get; set; }
    /// <summary>bDeviceId - [required if bCallId or bPersonId not supplied] Optional device id to identify the B party to connect to.</summary>
    public long? BDeviceId { get; set; }
}
