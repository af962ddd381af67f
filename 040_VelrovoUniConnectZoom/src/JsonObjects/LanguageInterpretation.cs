using Newtonsoft.Json;

namespace Velrovo.UniConnect.Zoom.JsonObjects
{
    /// <summary>
    /// Language interpretation of a meeting and its interpreters.
    /// </summary>
    public class LanguageInterpretation
    {
        [JsonProperty("enable")]
        public bool Enable { set; get; }

        [JsonProperty("interpreters")]
        public Interpreter[] Interpreters { set; get; }
    }

    public class Interpreter
    {
        [JsonProperty("email")]
        public string Email { set; get; }

        /// <summary>
        /// Two language codes separated by a comma, e.g. "US,FR".
        /// </summary>
        [JsonProperty("languages")]
        public string Languages { set; get; }
    }
}
