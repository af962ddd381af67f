/*
 * Requests the route list with route-kind switches, optional flags and an optional route id
 * filter.
 */
using System;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class RouteParam : TimecodedParam<RouteList>
    {
        /// <summary>
        /// These two switches are not nullable and default to true, so groupRoutes and personRoutes
        /// are written in every request.
        /// </summary>
        public bool GroupRoutes { get; set; } = true;
        public bool PersonRoutes { get; set; } = true;

        public sealed override string RequestTagName => "routeList";
        public bool? CallRecordingAutostart { get; set; }
        public RouteIds RouteIds { get; set; }
        public bool? MyRoutes { get; set; }
        public bool? DisplayInFrontend { get; set; }

        private string groupRoutesString => $"<groupRoutes>{GroupRoutes.ToString().ToLower()}</groupRoutes>";
        private string personRoutesString => $"<personRoutes>{PersonRoutes.ToString().ToLower()}</personRoutes>";

        public override string ToStringXml()
        {
            // Element order: inherited elements, groupRoutes, personRoutes,
            // callRecordingAutostart, displayInFrontend, myRoutes, then the RouteIds element.
            // RouteIds is rendered here, not through the inherited id filters.
            var routeIdStrings = RouteIds?.ToStringXml() ?? "";
            return $"{base.ToStringXml()}{groupRoutesString}{personRoutesString}{NullableStringXml(CallRecordingAutostart, "callRecordingAutostart")}{NullableStringXml(DisplayInFrontend, "displayInFrontend")}{NullableStringXml(MyRoutes, "myRoutes")}{routeIdStrings}";

        }
    }
}
