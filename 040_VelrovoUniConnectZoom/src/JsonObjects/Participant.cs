/*
 * Pairs a name with an email, as listed in a settings object's authentication exceptions.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Zoom.JsonObjects
{
    public class Participant
    {
        [JsonProperty("name")]
        public string Name { set; get; }

        [JsonProperty("email")]
        public string Email { set; get; }
    }
}
