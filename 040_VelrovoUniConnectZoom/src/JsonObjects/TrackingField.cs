/*
 * Binds one tracking field's name, value and visibility flag to their JSON member names.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Zoom.JsonObjects
{
    public class TrackingField
    {
        [JsonProperty("field")]
        public string Field { set; get; }

        [JsonProperty("value")]
        public string Value { set; get; }

        [JsonProperty("visible")]
        public bool Visible { set; get; }
    }
}
