/*
 * Extends RoutePresence with a device id and status; a missing deviceId leaves 0.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

public class DevicePresence : RoutePresence
{
    
    [ParsingTag("deviceId", " ")] public long DeviceId { get; set; } = 0;

    [ParsingTag("deviceStatus", " ")]
    public string DeviceStatus { get; set; } = "";
}
