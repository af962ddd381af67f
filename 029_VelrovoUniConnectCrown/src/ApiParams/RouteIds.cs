/*
 * Id filter of long route ids, rendered as a routeIds element by IdList.
 */
using System.Collections.Generic;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class RouteIds : IdList<long>
    {
        public RouteIds(params long[] ids) : base(ids) { }

        public RouteIds(List<long> ids) : base(ids) { }
    }
}
