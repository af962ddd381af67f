/*
 * Status of one device on one route: do-not-disturb, busy-while-talking and a message, keyed by
 * device and route ids. Profile collects these from its children.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    [ParsingTag("routeDeviceStatus")]
    public class RouteDeviceStatus : ApiObject
    {
        #region ApiObject Fields

        [ParsingTag("dnd")]
        public bool Dnd { get; set; }

        [ParsingTag("busyWhileTalking")]
        public bool BusyWhileTalking { get; set; }

        [ParsingTag("deviceId")]
        public long DeviceId { get; set; }

        [ParsingTag("routeId")]
        public long RouteId { get; set; }

        [ParsingTag("message")]
        public string Message { get; set; } = "";
        #endregion ApiObject Fields
    }
}
