using Newtonsoft.Json;

namespace Velrovo.UniConnect.Mobimed.JsonObjects
{
    /// <summary>
    /// Wraps the response whose payload sits under "contact"; Item stays null when that key is
    /// absent.
    /// </summary>
    public class Contact
    {
        /// <summary>
        /// A single Contact object.
        /// </summary>
        [JsonProperty("contact")]
        public ContactItem Item { get; set; }
    }
}
