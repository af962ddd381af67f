using Newtonsoft.Json;

namespace Velrovo.UniConnect.Zoom.JsonObjects
{
    /// <summary>
    /// One global dial-in number of a meeting.
    /// </summary>
    public class DialInNumbers
    {
        [JsonProperty("city")]
        public string City { set; get; }

        [JsonProperty("country")]
        public string Country { set; get; }

        [JsonProperty("country_name")]
        public string CountryName { set; get; }

        [JsonProperty("number")]
        public string Number { set; get; }

        [JsonProperty("type")]
        public string Type { set; get; }
    }
}
