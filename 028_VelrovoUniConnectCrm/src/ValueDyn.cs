/*
 * Contact record read from a Dynamics Web API reply, mapping lowercase attribute names to
 * properties. By implementing IDynamicsNumbers, its phone and e-mail fields can be handled through
 * that interface. Its fax fields and ManagerPhone are outside the interface, so such code does not
 * see them.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Crm
{
    internal class ValueDyn : IDynamicsNumbers
    {
        [JsonProperty("contactid")]
        public string ContactId { get; set; }

        /// <summary>
        /// Follows the Web API "_name_value" form for lookups: it holds the parent customer's id,
        /// not its name.
        /// </summary>
        [JsonProperty("_parentcustomerid_value")]
        public string CompanyId { get; set; }


        [JsonProperty("mobilephone")]
        public string MobilePhone { get; set; }

        [JsonProperty("emailaddress1")]
        public string EmailAddress1 { get; set; }

        [JsonProperty("lastname")]
        public string LastName { get; set; }

        [JsonProperty("firstname")]
        public string FirstName { get; set; }

        [JsonProperty("telephone1")]
        public string Telephone1 { get; set; }

        [JsonProperty("fax")]
        public string Fax { get; set; }

        [JsonProperty("telephone3")]
        public string Telephone3 { get; set; }

        [JsonProperty("nickname")]
        public string NickName { get; set; }

        /// <summary>
        /// Has no JsonProperty, so unless the JSON carries a matching "CompanyName" key it stays
        /// null until assigned after deserialization.
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// Fax numbers are mapped but are not part of IDynamicsNumbers.
        /// </summary>
        [JsonProperty("address2_fax")]
        public string Address2_Fax { get; set; }

        [JsonProperty("address1_telephone3")]
        public string Address1_Telephone3 { get; set; }

        [JsonProperty("address1_telephone2")]
        public string Address1_Telephone2 { get; set; }

        [JsonProperty("address1_telephone1")]
        public string Address1_Telephone1 { get; set; }

        [JsonProperty("emailaddress2")]
        public string EmailAddress2 { get; set; }

        [JsonProperty("emailaddress3")]
        public string EmailAddress3 { get; set; }

        /// <summary>
        /// Read from JSON like the others, but not reachable through IDynamicsNumbers.
        /// </summary>
        [JsonProperty("managerphone")]
        public string ManagerPhone { get; set; }

        [JsonProperty("address2_telephone3")]
        public string Address2_Telephone3 { get; set; }

        [JsonProperty("address2_telephone2")]
        public string Address2_Telephone2 { get; set; }

        [JsonProperty("address2_telephone1")]
        public string Address2_Telephone1 { get; set; }

        [JsonProperty("address1_fax")]
        public string Address1_Fax { get; set; }

        [JsonProperty("entityimageid")]
        public string EntityImageId { get; set; }

        [JsonProperty("telephone2")]
        public string Telephone2 { get; set; }

        [JsonProperty("middlename")]
        public string MiddleName { get; set; }
    }
}
