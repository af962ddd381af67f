using Newtonsoft.Json;

namespace Velrovo.UniConnect.Mobimed.JsonObjects
{
    /// <summary>
    /// To avoid double definition warning, we are not going to call this class Contact, but ContactItem, as that is a more
    /// appropriate name anyway.
    /// </summary>
    public class ContactItem
    {
        /// <summary>
        /// The Mobimed assigned ID.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        /// <summary>
        /// The first name.
        /// </summary>
        [JsonProperty("firstName")]
        public string FirstName { get; set; }
        /// <summary>
        /// The last name.
        /// </summary>
        [JsonProperty("lastName")]
        public string LastName { get; set; }
        /// <summary>
        /// the email.
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }
        /// <summary>
        /// The mobile phone number.
        /// </summary>
        [JsonProperty("phoneMobile")]
        public string PhoneMobile { get; set; }
        /// <summary>
        /// The personal phone number.
        /// </summary>
        [JsonProperty("phonePersonal")]
        public string PhonePersonal { get; set; }
        /// <summary>
        /// The business phone number.
        /// </summary>
        [JsonProperty("phoneBusiness")]
        public string PhoneBusiness { get; set; }
        /// <summary>
        /// The web url.
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
