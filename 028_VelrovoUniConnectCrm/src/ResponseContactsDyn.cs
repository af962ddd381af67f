/*
 * OData reply envelope for ValueDyn contact records; NextLink carries the URL of the next page
 * when the result is paged.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Crm
{
    internal class ResponseContactsDyn
    {
        [JsonProperty("@odata.context")]
        public string OdataContext { get; set; }
        public List<ValueDyn> Value { get; set; }
        [JsonProperty("error")]
        public JsonError Error { get; set; }
        [JsonProperty("@odata.nextLink")]
        public string NextLink { get; set; }
    }
}
