using Newtonsoft.Json;

namespace Velrovo.UniConnect.Crm
{
    /// <summary>
    /// One Dynamics account. Only properties with a JsonProperty are requested in $select.
    /// </summary>
    internal class CompanyDyn : IDynamicsNumbers
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("accountid")]
        public string AccountId { get; set; }

        [JsonProperty("telephone1")]
        public string Telephone1 { get; set; }

        [JsonProperty("telephone2")]
        public string Telephone2 { get; set; }

        [JsonProperty("telephone3")]
        public string Telephone3 { get; set; }

        [JsonProperty("address1_telephone1")]
        public string Address1_Telephone1 { get; set; }

        [JsonProperty("address1_telephone2")]
        public string Address1_Telephone2 { get; set; }

        [JsonProperty("address1_telephone3")]
        public string Address1_Telephone3 { get; set; }

        [JsonProperty("address2_telephone1")]
        public string Address2_Telephone1 { get; set; }

        [JsonProperty("address2_telephone2")]
        public string Address2_Telephone2 { get; set; }

        [JsonProperty("address2_telephone3")]
        public string Address2_Telephone3 { get; set; }

        /// <summary>
        /// Accounts have no mobile number field, so this is not requested and stays null.
        /// </summary>
        public string MobilePhone { get; set; }

        [JsonProperty("emailaddress1")]
        public string EmailAddress1 { get; set; }

        [JsonProperty("emailaddress2")]
        public string EmailAddress2 { get; set; }

        [JsonProperty("emailaddress3")]
        public string EmailAddress3 { get; set; }
    }
}
