/*
 * One person read from tags: company id, names, job details, an avatar hash, group ids, and nested
 * user and address objects.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class Person : IdObject
    {
        [ParsingTag("companyId")]
        public long CompanyId { get; set; }

        /// <summary>
        /// Nullable and not initialised, so this stays null unless the parse fills it; Address, by
        /// contrast, starts as an empty PersonAddress.
        /// </summary>
        [ParsingTag("user")]
        public User? User { get; set; }

        [ParsingTag("firstName")]
        public string FirstName { get; set; } = "";

        [ParsingTag("lastName")]
        public string LastName { get; set; } = "";

        [ParsingTag("division")]
        public string Division { get; set; } = "";

        [ParsingTag("profession")]
        public string Profession { get; set; } = "";

        [ParsingTag("position")]
        public string Position { get; set; } = "";

        [ParsingTag("title")]
        public string Title { get; set; } = "";

        [ParsingTag("salutation")]
        public string Salutation { get; set; } = "";

        [ParsingTag("avatarHash")]
        public string AvatarHash { get; set; } = "";
        /// <summary>
        /// Declared as a numeric list with the default one-space delimiter, unlike User.GroupIds,
        /// which is a plain string.
        /// </summary>
        [ParsingTag("groupIds")]
        public List<long> GroupIds { get; set; } = [];

        [ParsingTag("personAddress")]
        public PersonAddress Address { get; set; } = new PersonAddress();
    }
}
