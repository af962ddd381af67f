/*
 * Declares a route map keyed by string id and selection by that id, plus own-route and
 * person-route checks on numeric ids and a RoutesChanged event.
 */
using System;
using System.Collections.Generic;
using Velrovo.UniConnect.Crown.Model.Json;

namespace Velrovo.IXNERO.BusinessLayer.Crown
{
    public interface IRouteHandling
    {
        event EventHandler RoutesChanged;
        IDictionary<string, IRouteInfo> GetRoutes();
        void SetRoute(string routeId);
        bool IsOwnRoute(long routeId);
        bool IsPersonRoute(long routeId);
    }
}
