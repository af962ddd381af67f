/*
 * Payload of a search result, pairing a link with the contact read from the kontakt key.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Cockpit.JsonObjects
{
    public class SearchResultData
    {
        [JsonProperty("link")]
        public Link Link { get; set; }
        
        [JsonProperty("kontakt")]
        public Contact Contact { get; set; }
    }
}
