using System.Security;
using System.Xml.Serialization;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.CommandParams;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    /// <summary>
    /// Command wrapping a person's changes in a contactChange element.
    /// </summary>
    public class ContactChangeParam : CommandParam
    {
        public long PersonId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public long? CompanyId { get; set; }
        public string Division { get; set; }
        public string Profession { get; set; }
        public string Position { get; set; }
        public string Title { get; set; }
        public string Salutation { get; set; }
        public GroupIds GroupIds { get; set; }
        public PersonAddress Address { get; set; }
        public User User { get; set; }

        /// <summary>
        /// Text fields are escaped by NullableStringXml; numbers and ids are inserted as they
        /// are. Since PersonId is not nullable, an ID element is always written, even for
        /// zero.
        /// </summary>
        internal override string GetCommandTagsXml() =>
                $@"<contactChange>
				{NullableStringXml(PersonId, "ID")}
				{NullableStringXml(FirstName, "firstName")}
				{NullableStringXml(LastName, "lastName")}
				{NullableStringXml(CompanyId, "companyId")}
				{NullableStringXml(Division, "division")}
				{NullableStringXml(Profession, "profession")}
				{NullableStringXml(Position, "position")}
				{NullableStringXml(Title, "title")}
				{NullableStringXml(Salutation, "salutation")}
				{(Address == null ? "" : GetAddressXml())}
				{GroupIds?.ToStringXml() ?? ""}</contactChange>";

        /// <summary>
        /// Called only when Address is not null. Every text value is escaped by NullableStringXml.
        /// </summary>
        private string GetAddressXml() =>
                $@"<personAddress>
				{NullableStringXml(Address.InternalNumber, "internalNumber")}
				{NullableStringXml(Address.Phone1, "phone1")}
				{NullableStringXml(Address.Phone2, "phone2")}
				{NullableStringXml(Address.Phone3, "phone3")}
				{NullableStringXml(Address.Mobile1, "mobile1")}
				{NullableStringXml(Address.Mobile2, "mobile2")}
				{NullableStringXml(Address.Fax, "fax")}
				{NullableStringXml(Address.EMail, "email")}
				{NullableStringXml(Address.Location, "location")}
				{NullableStringXml(Address.Country, "country")}
				{NullableStringXml(Address.PostalCode, "postalCode")}
				{NullableStringXml(Address.StreetAndNumber, "streetAndNumber")}</personAddress>";
    }
}
