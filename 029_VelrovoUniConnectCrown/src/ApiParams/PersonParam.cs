/*
 * Requests the person list, adding optional login names and a users flag after the inherited
 * elements.
 */
using System.Collections.Generic;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class PersonParam : TimecodedParam<PersonList>
    {
        public List<string> Loginnames { get; set; } = new List<string>();

        public sealed override string RequestTagName => "personList";
        public bool? Users { get; set; }

		/// <summary>
		/// All login names share one loginname element, flattened with a space; a null or empty
		/// list writes nothing.
		/// </summary>
		private string loginNamesString => Loginnames?.Count > 0 ? $"<loginname>{Loginnames.ToFlatString(" ")}</loginname>" : "";
		private string usersString => Users.HasValue ? $"<users>{Users.Value.ToString().ToLower()}</users>" : "";

        public override string ToStringXml() => base.ToStringXml() + loginNamesString + usersString;
    }
}
