/*
 * A timecoded list that keeps the parsed Person children in Persons. A merge appends the other
 * object's persons without removing duplicates.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class PersonList : TimecodedList
    {
        public List<Person> Persons { get; set; } = [];

        #region methods
        protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
        {
            base.ParseXml(xmlNode);

            Persons.AddRange(ChildObjects.OfType<Person>());
            return this;
        }

        protected internal override void UnionWith(ApiObject other)
        {
            base.UnionWith(other);
            Persons.AddRange(other.ChildObjects.OfType<Person>());
        }
        #endregion methods
    }
}
