namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
///  <b>Command</b>
/// <para>Request the system to connect two calls.</para>
/// </summary>
public class ConnectCallsParam : CommandParam
{
    /// <summary>
    /// The verbatim string keeps its line breaks and tabs, so whitespace is sent between tags.
    /// Mine, AForwardCallee and BForwardCallee are plain bools, so they are always written; when
    /// unset, Mine is false and the forward flags are true. Null ids are left out, and the A-party tags precede the B-party tags.
    /// </summary>
    internal override string GetCommandTagsXml() =>
        $@"
				{NullableStringXml(Mine, "mine")}
				{NullableStringXml(ACallId, "aCallId")}{NullableStringXml(AForwardCallee, "aForwardCallee")}{NullableStringXml(ADeviceId, "aDeviceId")}{NullableStringXml(APersonId, "aPersonId")}
				{NullableStringXml(BCallId, "bCallId")}{NullableStringXml(BForwardCallee, "bForwardCallee")}{NullableStringXml(BDeviceId, "bDeviceId")}{NullableStringXml(BPersonId, "bPersonId")}";

    /// <summary>mine - A flag which optionally (default false) specifies that the connect operation is limited to a call between two of the logged in users devices. This attribute is overridden and assumed true if the client uses a devices element with only one device (to specifically tell the system which is the logged in device) and/or uses the individual device id attributes.</summary>
    public bool Mine { get; set; }
    /// <summary>aCallId -   [required if aDeviceId or aPersonId not supplied] The id of the first call to connect.</summary>
    public string? ACallId { get; set; }
    /// <summary> aForwardCallee - An optional flag (default true) specifying whether the A party should forward the call.</summary>
    public bool AForwardCallee { get; set; } = true;
    /// <summary> aDeviceId - [required if aCallId or aPersonId not supplied] Optional device id to identify the A party to connect to.</summary>
    public string? ADeviceId { get; set; }
    /// <summary> aPersonId - [required if aCallId or aDeviceId not supplied] Optional person id (the client should pick the device if the person has several).</summary>
    public string? APersonId { get; set; }
    /// <summary> bCallId -  [required if bDeviceId or bPersonId not supplied] The id of the second call to connect.</summary>
    public string? BCallId { get; set; }
    /// <summary> bForwardCallee - An optional flag (default true) specifying whether the B party should forward the call. This can be overridden by the dialplan.</summary>
    public bool BForwardCallee { get; set; } = true;
    /// <summary> bDeviceId - [required if bCallId or bPersonId not supplied] Optional device id to identify the B party to connect to.</summary>
    public string? BDeviceId { get; set; }
    /// <summary> bPersonId - [required if bCallId or bDeviceId not supplied] Optional person id (the client should pick the device if the person has several).</summary>
    public string? BPersonId { get; set; }
}
