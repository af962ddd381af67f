/*
 * Describes one occurrence of a meeting, with its start time and status kept as raw strings and
 * its duration as an int.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Zoom.JsonObjects
{
    public class Occurence
    {
        [JsonProperty("occurence_id")]
        public string OccurenceId { set; get; }

        [JsonProperty("start_time")]
        public string StartTime { set; get; }

        [JsonProperty("duration")]
        public int Duration { set; get; }

        [JsonProperty("status")]
        public string Status { set; get; }
    }
}
