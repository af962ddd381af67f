/*
 * JSON envelope of an OData reply holding either a list of ValueBC records or an error object with
 * a code and message.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Crm
{
    internal class ResponseBC
    {
        [JsonProperty("@odata.context")]
        public string OdataContext { get; set; }
        public List<ValueBC> Value { get; set; }
        [JsonProperty("error")]
        public JsonError Error { get; set; }
    }
    internal class JsonError
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
