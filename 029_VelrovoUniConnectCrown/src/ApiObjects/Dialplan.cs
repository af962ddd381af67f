/*
 * The class-level dialplans tag turns each dialplans element into a Dialplan. Its untagged entries
 * children go through the fallback loop as DialplanEntry objects and are copied into Entries.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

[ParsingTag("dialplans", " ")]
public class Dialplan : ApiObject
{
    [ParsingTag("dialplanId", " ")]
    public long Id { get; set; }
    
    [ParsingTag("name", " ")]
    public string Name { get; set; } = "";

    public List<DialplanEntry> Entries { get; set; } = new();
    
    protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
    {
        base.ParseXml(xmlNode);
        Entries.AddRange(ChildObjects.OfType<DialplanEntry>());
        return this;
    }

    protected internal override void UnionWith(ApiObject other)
    {
        base.UnionWith(other);
        // Entries from both objects are kept, with no deduplication.
        Entries.AddRange(other.ChildObjects.OfType<DialplanEntry>());
    }
}
