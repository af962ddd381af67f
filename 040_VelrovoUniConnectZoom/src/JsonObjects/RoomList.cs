/*
 * Wraps the breakout rooms with an enabled flag; Rooms is null when omitted.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Zoom.JsonObjects
{
    public class RoomList
    {
        [JsonProperty("enabled")]
        public bool Enabled { set; get; }

        [JsonProperty("rooms")]
        public Room[] Rooms { set; get; }
    }
}
