/*
 * Holds the calls of an active-calls response. After the base parse or merge, every Call among the
 * child objects is appended to Calls, so a merge adds the other list's calls after the existing
 * ones and does not remove duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Velrovo.UniConnect.Crown.ApiObjects
{
    [ParsingTag("activeCalls", " ", false)]
    public class ActiveCallsList : TimecodedList
    {
        protected internal override ApiObject ParseXml(XmlNode xmlNode)
        {
            base.ParseXml(xmlNode);
            Calls.AddRange(ChildObjects.OfType<Call>());

            return this;
        }

		protected internal override void UnionWith(ApiObject other)
		{
			base.UnionWith(other);

		    Calls.AddRange(other.ChildObjects.OfType<Call>());
        }

		public List<Call> Calls { get; set; } = new List<Call>();
    }
}
