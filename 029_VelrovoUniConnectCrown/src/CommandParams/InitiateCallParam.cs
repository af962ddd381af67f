using Velrovo.UniConnect.Crown.ApiParams;

namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
/// <b>Establish call from source device to target number</b>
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
public class InitiateCallParam : CommandParam
{
    /// <summary>
    /// Tag names differ from the property names: SourcePersonId is sent as sourcePerson and
    /// SourceRouteId as sourceRoute. SourceDevices writes its own tags, or nothing when null.
    /// </summary>
    internal override string GetCommandTagsXml() =>
        $@"
				{NullableStringXml(TargetNumber, "targetNumber")}{NullableStringXml(SourcePersonId, "sourcePerson")}
				{NullableStringXml(SourceRouteId, "sourceRoute")}{NullableStringXml(SourceNumber, "sourceNumber")}
				{SourceDevices?.ToStringXml() ?? ""}";
    
    /// <summary> sourcePerson -  Person initiating the call</summary>
    public long? SourcePersonId { get; set; }
    /// <summary> sourceRoute - Route to originate the call on </summary>
    public long? SourceRouteId { get; set; }
    /// <summary> sourceNumber - The number of the source parti</summary>
    public string? SourceNumber { get; set; }
    /// <summary> targetNumber - The target number.</summary>
    public string? TargetNumber { get; set; }

    public SourceDevices? SourceDevices { get; set; }
}
