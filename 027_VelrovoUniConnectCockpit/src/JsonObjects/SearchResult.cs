/*
 * Top level of a search response: a success flag plus a data object holding a link and a contact.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Cockpit.JsonObjects
{
    public class SearchResult
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("data")]
        public SearchResultData Data { get; set; }        
    }
}
