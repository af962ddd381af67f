/*
 * Collects the Call objects parsed from a callHistory element's children; UnionWith appends
 * another list's calls without removing duplicates.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

[ParsingTag("callHistory", " ")]
public class CallHistoryList : TimecodedList
{
    public List<Call> Calls { get; set; } = new();
    
    protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
    {
        base.ParseXml(xmlNode);
        // Calls carries no ParsingTag and is filled only here, from the Call objects the base
        // parse put in ChildObjects.
        Calls.AddRange(ChildObjects.OfType<Call>());
        return this;
    }

    protected internal override void UnionWith(ApiObject other)
    {
        base.UnionWith(other);
        Calls.AddRange(other.ChildObjects.OfType<Call>());
    }
}
