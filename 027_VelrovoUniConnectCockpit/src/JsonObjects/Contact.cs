/*
 * Maps a JSON contact whose keys vorname, nachname and firma fill first name, last name and
 * company.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Cockpit.JsonObjects
{
    public class Contact
    {
        [JsonProperty("vorname")]     
        public string FirstName { get; set; }
        
        [JsonProperty("nachname")]
        public string LastName { get; set; }

        [JsonProperty("firma")]
        public string Company { get; set; }
    }
}
