/*
 * Gathers the Company objects that the base parse placed in ChildObjects into Companies. UnionWith
 * appends the other list's companies, so a repeated company appears twice.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

public class CompanyList : TimecodedList
{
    public List<Company> Companies { get; set; } = new();
    protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
    {
        base.ParseXml(xmlNode);
        Companies.AddRange(ChildObjects.OfType<Company>());
        return this;
    }

    protected internal override void UnionWith(ApiObject other)
    {
        base.UnionWith(other);
        Companies.AddRange(other.ChildObjects.OfType<Company>());
    }
}
