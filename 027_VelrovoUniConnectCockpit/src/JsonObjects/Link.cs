/*
 * Maps a JSON link object: a label and its url, both kept as plain strings.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Cockpit.JsonObjects
{
    public class Link
    {
        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
