/*
 * Carries one contact record for JSON serialization with Newtonsoft.Json. Each JsonProperty
 * attribute fixes the camelCase key that a property is read from and written to, whatever the C#
 * property is called.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.SearchEngine.Backend;

public class Contact
{
	[JsonProperty("id")] public string Id { get; set; }

	[JsonProperty("externalId")] public string ExternalId { get; set; }

	[JsonProperty("origin")] public string Origin { get; set; }

	[JsonProperty("firstName")] public string FirstName { get; set; }

	[JsonProperty("lastName")] public string LastName { get; set; }

	[JsonProperty("email")] public string Email { get; set; }

	[JsonProperty("phone")] public string Phone { get; set; }

	[JsonProperty("phone2")] public string Phone2 { get; set; }

	[JsonProperty("customer")] public string Customer { get; set; }
}
