/*
 * Copies the Device objects found among the parsed children into Devices. UnionWith adds the other
 * list's devices after the base merge, keeping duplicates.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

public class DeviceList : TimecodedList
{
    public List<Device> Devices { get; set; } = new();
    
    protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
    {
        base.ParseXml(xmlNode);
        Devices.AddRange(ChildObjects.OfType<Device>());
        return this;
    }

    protected internal override void UnionWith(ApiObject other)
    {
        base.UnionWith(other);
        Devices.AddRange(other.ChildObjects.OfType<Device>());
    }
}
