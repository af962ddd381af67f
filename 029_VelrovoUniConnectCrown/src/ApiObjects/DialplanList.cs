/*
 * Pulls the Dialplan objects built from dialplans children into Dialplans. UnionWith appends the
 * other list's plans without merging equal ones.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

public class DialplanList : TimecodedList
{
    public List<Dialplan> Dialplans { get; set; } = new();

    protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
    {
        base.ParseXml(xmlNode);
        Dialplans.AddRange(ChildObjects.OfType<Dialplan>());
        return this;
    }

    protected internal override void UnionWith(ApiObject other)
    {
        base.UnionWith(other);
        Dialplans.AddRange(other.ChildObjects.OfType<Dialplan>());
    }
}
