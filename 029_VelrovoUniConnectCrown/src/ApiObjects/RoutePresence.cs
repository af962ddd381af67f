/*
 * Presence of one route, keyed by route id, with nested RoutePresence entries gathered in
 * Presences.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class RoutePresence : Presence<RoutePresence>
    {
        #region ApiObject Fields

        [ParsingTag("routeId")]
        public long RouteId { get; set; }
        #endregion ApiObject Fields
    }
}
