/*
 * Names one breakout room and lists its participants as plain strings.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Zoom.JsonObjects
{
    public class Room
    {
        [JsonProperty("name")]
        public string Name { set; get; }

        [JsonProperty("participants")]
        public string[] Participants { set; get; }
    }
}
