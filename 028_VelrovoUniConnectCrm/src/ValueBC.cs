/*
 * Record read from JSON with camelCase property names. Every string property starts as an empty
 * string, so fields absent from the JSON read as "" rather than null. A field sent explicitly as
 * null still becomes null.
 */
using System;
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Crm
{
    internal class ValueBC
    {
        [JsonProperty("@odata.etag")]
        public string OdataEtag { get; set; } = "";

        /// <summary>
        /// Kept as DateTime, unlike the other date fields, which stay raw strings. If the field is
        /// missing, it keeps default(DateTime), which is DateTime.MinValue.
        /// </summary>
        [JsonProperty("lastModifiedDateTime")]
        public DateTime LastModifiedDateTime { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; } = "";

        [JsonProperty("number")]
        public string Number { get; set; } = "";

        [JsonProperty("displayName")]
        public string DisplayName { get; set; } = "";

        [JsonProperty("givenName")]
        public string GivenName { get; set; } = "";

        [JsonProperty("middleName")]
        public string MiddleName { get; set; } = "";

        [JsonProperty("surname")]
        public string Surname { get; set; } = "";

        [JsonProperty("jobTitle")]
        public string JobTitle { get; set; } = "";

        [JsonProperty("addressLine1")]
        public string AddressLine1 { get; set; } = "";

        [JsonProperty("addressLine2")]
        public string AddressLine2 { get; set; } = "";

        [JsonProperty("city")]
        public string City { get; set; } = "";

        [JsonProperty("state")]
        public string State { get; set; } = "";

        [JsonProperty("country")]
        public string Country { get; set; } = "";

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; } = "";

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; } = "";

        [JsonProperty("mobilePhone")]
        public string MobilePhone { get; set; } = "";

        [JsonProperty("email")]
        public string Email { get; set; } = "";

        [JsonProperty("personalEmail")]
        public string PersonalEmail { get; set; } = "";

        /// <summary>
        /// Kept as unparsed text; comparing or sorting these values means parsing them first.
        /// </summary>
        [JsonProperty("employmentDate")]
        public string EmploymentDate { get; set; } = "";

        [JsonProperty("terminationDate")]
        public string TerminationDate { get; set; } = "";

        [JsonProperty("status")]
        public string Status { get; set; } = "";

        [JsonProperty("birthDate")]
        public string BirthDate { get; set; } = "";

        [JsonProperty("statisticsGroupCode")]
        public string StatisticsGroupCode { get; set; } = "";
        /// <summary>
        /// Has no JsonProperty and no initializer, so it stays null unless set after
        /// deserialization. Newtonsoft can still fill it from a "page" key, because its default
        /// name matching ignores case.
        /// </summary>
        public string Page { get; set; }
    }
}
