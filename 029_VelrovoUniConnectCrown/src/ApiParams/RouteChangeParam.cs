/*
 * Renders a route change as a routeChange element for a command request, with one child per field.
 */
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.ApiParams
{
	public class RouteChangeParam : CommandParam
	{
		public long RouteId { get; set; }
		public string Name { get; set; }
		public string InternalNumber { get; set; }
		public string Numbers { get; set; }
		public string PreferredIdentity { get; set; }
		public string FromIdentity { get; set; }

		/// <summary>
		/// RouteId is not nullable, so routeId is always written, even as 0; the string fields are
		/// left out only when null.
		/// </summary>
		internal override string GetCommandTagsXml() =>
				$@"<routeChange>
				{NullableStringXml(RouteId, "routeId")}
				{NullableStringXml(Name, "name")}
				{NullableStringXml(InternalNumber, "internalNumber")}
				{NullableStringXml(Numbers, "numbers")}
				{NullableStringXml(PreferredIdentity, "preferredIdentity")}
				{NullableStringXml(FromIdentity, "fromIdentity")}</routeChange>";

	}
}
