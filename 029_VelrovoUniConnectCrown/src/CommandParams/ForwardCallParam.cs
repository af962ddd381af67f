namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
///  <b>Command</b>
/// <para>Forward a call.</para>
/// </summary>
/// <returns>
///   <list type="table">
///     <listheader>Response</listheader>
///     <item>
///       <term><see cref="HttpStatusCode.Accepted"/></term>
///       <description>Request accepted by the server</description>
///     </item>  
///   </list>
/// </returns>
public class ForwardCallParam : CommandParam
{
    /// <summary>
    /// Every field is nullable, so any that are unset are left out entirely. The verbatim string
    /// also sends its line breaks and tabs between tags.
    /// </summary>
    internal override string GetCommandTagsXml() =>
        $@"
				{NullableStringXml(CallId, "callId")}{NullableStringXml(TargetNumber, "targetNumber")}
				{NullableStringXml(ForwardCallee, "forwardCallee")}{NullableStringXml(DeviceId, "deviceId")}
				{NullableStringXml(OnlyForwardRingingCall, "onlyForwardRingingCall")}";

    /// <summary> callId -   The id of the call to forward.</summary>
    public string? CallId { get; set; }
    /// <summary> targetNumber - Target number to forward the call to.</summary>
    public string? TargetNumber { get; set; }
    /// <summary> forwardCallee -  An optional flag (default true) specifying whether the callee (or caller for outgoing calls) should forward the call.</summary>
    public bool? ForwardCallee { get; set; }
    /// <summary> deviceId - Optional device id to forward the call from for sets of devices.</summary>
    public long? DeviceId { get; set; }
    /// <summary> onlyForwardRingingCall - An optional flag (default false) specifying whether only ringing calls should be forwarded.</summary>
    public bool? OnlyForwardRingingCall { get; set; }
}
