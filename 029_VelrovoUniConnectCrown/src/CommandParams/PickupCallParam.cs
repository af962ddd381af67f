using Velrovo.UniConnect.Crown.ApiParams;

namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
///  <b>Command</b>
/// <para>Pickup/answer a call that is either ringing on the target, on hold on another device or parked.</para>
/// <list type="table">
///     <listheader>Response</listheader> 
///
///     <item>
///       <term><see cref="HttpStatusCode.Accepted"/></term>
///       <description>Request accepted by the server</description>
///     </item>
///     <item>
///       <term><see cref="HttpStatusCode.NotFound"/></term>
///       <description>Something not found (Error governed by <see cref="Core.ResourceNotFound"/>)</description>
///     </item>
///     <item>
///       <term><see cref="HttpStatusCode.Conflict"/></term>
///       <description>Something already exists (Error governed by <see cref="Core.ResourceConflict"/>)</description>
///     </item>
///   </list>
/// </summary> 
/// <remarks><paramref name="routeId"/> and <paramref name="personId"/> should not be supplied together.</remarks>
/// <remarks><paramref name="DeviceIds"/> must not be supplied unless <paramref name="routeId"/> or <paramref name="personId"/> is also supplied.</remarks>
/// 
public class PickupCallParam : CommandParam
{
    /// <summary>
    /// The pairing rules in the class remarks are not checked here. The personId, routeId and
    /// device list tags are each written whenever set. A null CallId leaves out callId, and
    /// forceAutoAnswer appears only when set.
    /// </summary>
    internal override string GetCommandTagsXml() =>
        $@"
				{NullableStringXml(CallId, "callId")}{NullableStringXml(PersonId, "personId")}
				{NullableStringXml(RouteId, "routeId")}{DeviceIds?.ToStringXml() ?? ""}
				{NullableStringXml(ForceAutoAnswer, "forceAutoAnswer")}";

    /// <summary> callId - The id of the call to pickup.</summary>
    public string? CallId { get; set; }
    /// <summary>personId - Optional person id indicating the user to pickup the call for and possibly the device to answer the call on to. </summary>
    /// <remarks>Should not be supplied together with <paramref name="RouteId"/>.</remarks>
    public long? PersonId { get; set; }
    /// <summary>routeId - Optional route id indicating the route to pickup the call in (client should determine which person/device this is).</summary>
    /// <remarks>Should not be supplied together with <paramref name="PersonId"/>.</remarks>
    public long? RouteId { get; set; }
    /// <summary>forceAutoAnswer - An optional flag that overrides auto-answer suppression on the targeted device, and causes the call to be answered when it otherwise wouldn't.</summary>
    public bool? ForceAutoAnswer { get; set; }
    /// <summary>devices - Optional device to pickup call on. The individual device attributes should only be used with other restrictions and sub-parameters to be effective Sets of devices.</summary>
    public DeviceIds? DeviceIds { get; set; }
}
