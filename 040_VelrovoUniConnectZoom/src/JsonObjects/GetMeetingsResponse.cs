using Newtonsoft.Json;

namespace Velrovo.UniConnect.Zoom.JsonObjects
{
    /// <summary>
    /// Answer of GET /users/me/meetings; Meetings stays null when the key is absent.
    /// </summary>
    public class GetMeetingsResponse
    {
        [JsonProperty("meetings")]
        public Meeting[] Meetings { set; get; }
    }
}
