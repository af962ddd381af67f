using Velrovo.UniConnect.Crown.ApiParams;

namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
///  <b>Command</b>
/// <para>Set or clear one or more call forwardings.</para>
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
public class SetForwardParam : CommandParam
{
    /// <summary>
    /// ForwardType, TargetType and OnlyForwardOwn are never null, so they are always sent.
    /// OnlyForwardOwn goes as true unless changed. PersonId is left out only when null, so an id of
    /// 0 is sent as 0.
    /// </summary>
    internal override string GetCommandTagsXml() =>
        $@"
				{NullableStringXml(PersonId, "personId")}{DeviceIds?.ToStringXml() ?? ""}{RouteIds?.ToStringXml() ?? ""}
				{NullableStringXml(ForwardType, "type")}{NullableStringXml(TargetType, "target")}{NullableStringXml(TargetNumber, "targetNumber")}
                {NullableStringXml(timeMSecs, "timeMsecs")}{NullableStringXml(OnlyForwardOwn, "onlyForwardOwn")}";

    /// <summary>personId -  Person reference </summary>
    /// <remarks>When clear all forwardings is to be set (type="clear"), setting person id to 0 will cause all devices and routes of all persons in the system to have the specified forward type cleared. Be careful!</remarks>
    public long? PersonId { get; set; }

    /// <summary>deviceId - Device object reference for forwarding to be configured on device level.</summary>
    public DeviceIds? DeviceIds { get; set; }

    /// <summary>routeId - Route object reference for forwarding to be configured on route level.</summary>
    public RouteIds? RouteIds { get; set; }

    /// <summary>type - The forward type to set.</summary>
    public ForwardType ForwardType { get; set; }

    /// <summary>target -  The forward type to indicate what the forward targets.</summary>
    public ForwardTargetType TargetType { get; set; }

    /// <summary>targetNumber -  The number to forward to.</summary>
    public string? TargetNumber { get; set; }

    /// <summary>
    /// This is sent as timeMsecs, and only when it is not null.
    /// </summary>
    public long? timeMSecs { get; set; }
    /// <summary>onlyForwardOwn - If true, forwarding will only be activated if the originator is the user.</summary>
    public bool OnlyForwardOwn { get; set; }= true;
}
