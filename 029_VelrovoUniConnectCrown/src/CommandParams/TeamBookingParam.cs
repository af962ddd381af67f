namespace Velrovo.UniConnect.Crown.CommandParams;

///<summary>
/// <b>Command</b>
/// <para>Book in or out a device from a team.</para>
/// <returns>
///   <list type="table">
///     <listheader>Response</listheader>
///     <item>
///       <term><see cref="HttpStatusCode.Accepted"/></term>
///       <description>Request accepted by the server</description>
///     </item> 
///     <item>
///       <term><see cref="HttpStatusCode.NotFound"/></term>
///       <description>Something not found (should not "really" happen if the arguments are validated on the client)</description>
///     </item>
///   </list>
/// </returns>
/// <remarks>MSML will use the device "behindIp" flag to determine whether the team logic should be used. If the booking is only requested to happen, the "behindIp" flag must be false. If the system needs to be set to always book in/out, the device "behindIp" flag must be true.</remarks>
public class TeamBookingParam : CommandParam
{
    /// <summary>
    /// BookIn is inverted into the out tag: BookIn true sends out as false, and BookIn false sends
    /// out as true. This tag is always written, while teamId and deviceId are written only when
    /// set.
    /// </summary>
    internal override string GetCommandTagsXml() =>
        this.NullableStringXml(this.TeamId, "teamId") +
        this.NullableStringXml(this.DeviceId, "deviceId") +
        this.NullableStringXml(!this.BookIn, "out");

    /// <summary>teamId - The team.</summary>
    public long? TeamId { get; set; }
    /// <summary>deviceId - Optional device to run command for. If not include the server will use the last login device.</summary>
    public long? DeviceId { get; set; }
    /// <summary>True to book in, false to book out.</summary>
    public bool BookIn { get; set; }
}
