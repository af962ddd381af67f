using System.Security;
using Velrovo.UniConnect.Crown.ApiParams;

namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
///  <b>Command</b>
/// <para>Initiate a presence state change on a person or user.<para>- Person and/or user can be specified, they must be on the same route.</para>
/// <para>- Only things thar are changed are changed. MSML must know what to do with the state/route/profile but otherwise apply to multiple people.</para>
/// </para>
/// 
///   <list type="table">
///     <listheader>Response</listheader>
///     <item>
///       <term><see cref="HttpStatusCode.Accepted"/></term>
///       <description>Request accepted by the server</description>
///     </item>
///   </list>
/// </summary>
/// <returns>Values</returns>
/// <remarks>If the route is not provided or if the person only has the active route, only the profile and DND state is updated. In this case the other values will return as the last provisioned value which might depend on what state is in the system and not the current presence state of the activeRoute. To avoid this <b>first synchronize all users and everything to get the correct presence states</b>. It is probably a good idea to do that anyway after a reconnection since the system might have been changed by other clients/user in the meantime.</remarks>
///  <return>
/// <list type="table">
///  <listheader>Response Param</listheader>
///  <item>
///  <term>presenceChanged</term>
///     <description><b>true</b> - if the presence changed state</description></item>
/// </list>
/// </return>
public class PresenceUpdateParam : CommandParam
{
    /// <summary>
    /// Every field is nullable and is left out when null, so only the values set here are sent. The
    /// base class escapes the comment and profile strings, and RouteIds writes its own tags.
    /// </summary>
    internal override string GetCommandTagsXml() =>
        $@"
				{NullableStringXml(PersonId, "personId")}{NullableStringXml(Mine, "mine")}{NullableStringXml(ActiveRouteId, "activeRouteId")}
				{NullableStringXml(DndState, "dndState")}{NullableStringXml(BusyWhileTalking, "busyWhileTalking")}
				{NullableStringXml(ProfileId, "profileId")}{NullableStringXml(ProfileName, "profileName")}
				{NullableStringXml(Comment, "comment")}{RouteIds?.ToStringXml() ?? ""}";

    public long? PersonId { get; set; }
    public bool? Mine { get; set; }
    public string? ProfileId { get; set; }
    public string? ProfileName { get; set; }
    public RouteIds? RouteIds { get; set; }
    public bool? DndState { get; set; }
    public bool? BusyWhileTalking { get; set; }
    public string? Comment { get; set; }
    public long? ActiveRouteId { get; set; }
}
