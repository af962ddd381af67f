/*
 * Holds one device with its owner ids, SIP account, type and timed dial plans.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

public class Device : IdObject
{
    [ParsingTag("personId", " ")] public long PersonId { get; set; } = 0;
    [ParsingTag("groupId", " ")] public long GroupId { get; set; } = 0;

    [ParsingTag("name", " ")] public string Name { get; set; } = "";
    [ParsingTag("sipAccount", " ")] public string SipAccount { get; set; } = "";

    [ParsingTag("type", " ")] public string Type { get; set; } = "";

    /// <summary>
    /// The nested object's class comes from the element name, with timedDialplans resolving to
    /// TimedDialplans, and the object is also added to ChildObjects.
    /// </summary>
    [ParsingTag("timedDialplans", " ", true)]
    public TimedDialplans? TimedDialPlans { get; set; }
}
