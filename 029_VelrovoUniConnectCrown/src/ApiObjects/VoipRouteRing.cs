using System.Xml;

namespace Velrovo.UniConnect.Crown.ApiObjects;

#region Classes
public class VoipRouteRing : ApiObject
{
    /// <summary>
    /// Get or set the name of the ring group
    /// </summary>
    [ParsingTag("name", " ", false)]
    public string Name { get; set; } = "";

    /// <summary>
    /// Get or set ring the time on the device before the call will be sent to the next route ring group
    /// </summary>
    [ParsingTag("sequentialMsecs", " ", false)]
    public long SequentialMsecs { get; set; }

    /// <summary>
    /// Get or set ring the time on the ring group before the call will be sent to the next route ring group
    /// </summary>
    [ParsingTag("nextRingMsecs", " ", false)]
    public long NextRingMsecs { get; set; }

    /// <summary>
    /// Get or set wait for any busy device before sending to the next route ring group
    /// </summary>
    [ParsingTag("busyWait", " ", false)]
    public bool? BusyWait { get; set; }

    /// <summary>
    /// Nullable so that an absent tag stays distinguishable from false.
    /// </summary>
    [ParsingTag("dndWait", " ", false)]
    public bool? DndWait { get; set; }

    [ParsingTag("unavailableWait", " ", false)]
    public bool? UnavailableWait { get; set; }

    /// <summary>
    /// Get or set collection of device IDs for the ring group
    /// </summary>
    [ParsingTag("deviceIds", " ", false)]
    public List<long> DeviceIds { get; set; } = [];

    /// <summary>
    /// Get or set collection of team IDs for the ring group
    /// </summary>
    [ParsingTag("teamIds", " ", false)]
    public List<long> TeamIds { get; set; } = [];
}

public class VoipRouteRings : ApiObject
{
    /// <summary>
    /// Collection of VoipRouteRing objects
    /// </summary>
    public List<VoipRouteRing> VoipRouteRingGroups { get; set; } = [];

    /// <summary>
    /// Adds the ring groups found among the child objects after the base parse, so the typed list
    /// matches ChildObjects.
    /// </summary>
    protected internal override ApiObject ParseXml(XmlNode xmlNode)
    {
        base.ParseXml(xmlNode);
        // AddRange appends rather than replaces, so parsing the same instance twice adds each ring
        // group twice.
        VoipRouteRingGroups.AddRange(ChildObjects.OfType<VoipRouteRing>());
        return this;
    }

    /// <summary>
    /// Merges another result into this one, for example a later page of the same query.
    /// </summary>
    protected internal override void UnionWith(ApiObject other)
    {
        base.UnionWith(other);
        // Ring groups are taken from the other object's ChildObjects, so order is this object's
        // groups first, then the other's.
        VoipRouteRingGroups.AddRange(other.ChildObjects.OfType<VoipRouteRing>());
    }
}
#endregion
