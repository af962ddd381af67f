/*
 * A user account read from tags: login and external login names, roles, group ids and language.
 * All are nullable strings, so GroupIds here stays unparsed text, unlike Person.GroupIds.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class User : IdObject
    {
        [ParsingTag("loginName")]
        public string? LoginName { get; set; }

        [ParsingTag("externalLoginName")]
        public string? ExternalLoginName { get; set; }

        [ParsingTag("roles")]
        public string? Roles { get; set; }

        [ParsingTag("groupIds")]
        public string? GroupIds { get; set; }

        [ParsingTag("lang")]
        public string? Lang { get; set; }

    }
}
