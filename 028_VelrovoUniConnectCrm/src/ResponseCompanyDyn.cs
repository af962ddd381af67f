/*
 * OData reply envelope for CompanyDyn records; NextLink carries the URL of the next page when the
 * result is paged.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Crm
{
    internal class ResponseCompanyDyn
    {
        [JsonProperty("@odata.context")]
        public string OdataContext { get; set; }
        public List<CompanyDyn> Value { get; set; }
        [JsonProperty("error")]
        public JsonError Error { get; set; }
        [JsonProperty("@odata.nextLink")]
        public string NextLink { get; set; }
    }
}
