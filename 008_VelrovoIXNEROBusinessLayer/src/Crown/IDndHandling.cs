/*
 * Declares do-not-disturb control for the person and for single routes, a route map keyed by
 * string id, and a forwarded-number query. Events cover readiness, route presence, pickupable
 * calls and reworking time.
 */
using System;
using System.Collections.Generic;
using Velrovo.UniConnect.Crown.Model.Json;

namespace Velrovo.IXNERO.BusinessLayer.Crown
{
    public interface IDndHandling
    {
        event EventHandler DndHandlingReady;
        event EventHandler RoutePresenceChanged;
        event EventHandler<PickupableCallEventArgs> PickupableCallsChanged;
        event EventHandler<int> ReworkingTimeChanged;
        bool IsAutomaticDND { get; }
        IDictionary<string, IRouteInfo> GetRoutes();
        void SetPersonDnd(bool enable, string comment, object automaticSource);
        /// <summary>
        /// Routes are set by string id, matching the GetRoutes keys, but queried by long id; person
        /// ids may be null.
        /// </summary>
        void SetRouteDnd(string routeId, bool isDnd);
        bool IsPersonDnd(long? personId);
        bool IsRouteDnd(long routeId);
        string GetForwardedNumber();
    }
}
