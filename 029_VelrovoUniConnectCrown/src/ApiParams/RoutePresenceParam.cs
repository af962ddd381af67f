/*
 * Requests route presence. OnlyChanged defaults to false, so <onlyChanged>false</onlyChanged> is
 * sent unless it is set to null.
 */
using System;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class RoutePresenceParam : TimecodedParam<RoutePresence>
    {
        public sealed override string RequestTagName => "routePresence";

        public bool? OnlyChanged { get; set; } = false;

        private string onlyChangedString => OnlyChanged.HasValue ? $"<onlyChanged>{OnlyChanged.Value.ToString().ToLower()}</onlyChanged>" : "";

        public override string ToStringXml() => base.ToStringXml() + onlyChangedString;
    }
}
