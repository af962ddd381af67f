/*
 * Requests person presence, adding optional onlyChanged and pickupInfo flags as lowercase true or
 * false.
 */
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
	public class PersonPresenceParam : TimecodedParam<PersonPresence>
	{
		public sealed override string RequestTagName => "personPresence";

		/// <summary>
		/// Defaults to false rather than null, so &lt;onlyChanged&gt;false&lt;/onlyChanged&gt; is
		/// sent unless the caller sets it to null.
		/// </summary>
		public bool? OnlyChanged { get; set; } = false;
		public bool? PickupInfo { get; set; }

		private string onlyChangedString => OnlyChanged.HasValue ? $"<onlyChanged>{OnlyChanged.Value.ToString().ToLower()}</onlyChanged>" : "";
		private string pickupInfoString => PickupInfo.HasValue ? $"<pickupInfo>{PickupInfo.Value.ToString().ToLower()}</pickupInfo>" : "";

		public override string ToStringXml() => base.ToStringXml() + onlyChangedString + pickupInfoString;
	}
}
