using Newtonsoft.Json;

namespace Velrovo.UniConnect.Zoom.JsonObjects
{
    /// <summary>
    /// Answer of GET /users/me/meetings; Meetings stays null when the key is absent.
    /// </summary>
    public class GetMeetingsResponse
    {
        [JsonProperty("page_size")]
        public int PageSize { set; get; }

        [JsonProperty("total_records")]
        public int TotalRecords { set; get; }

        [JsonProperty("meetings")]
        public Meeting[] Meetings { set; get; }
    }
}
