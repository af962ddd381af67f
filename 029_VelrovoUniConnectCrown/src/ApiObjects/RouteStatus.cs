/*
 * Status of one route: do-not-disturb, busy-while-talking and a message together with the route
 * id. Profile gathers these into its RouteStatus list.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    [ParsingTag("routeStatus")]
    public class RouteStatus : ApiObject
    {
        #region ApiObject Fields

        [ParsingTag("dnd")]
        public bool Dnd { get; set; }

        [ParsingTag("busyWhileTalking")]
        public bool BusyWhileTalking { get; set; }

        [ParsingTag("routeId")]
        public long RouteId { get; set; }

        [ParsingTag("message")]
        public string Message { get; set; } = "";
        #endregion ApiObject Fields
    }
}
