/*
 * Builds the XML body of a timed-dialplan change command. TimedDialplan only groups the optional
 * fields of one schedule entry. ChangeTimedDialplansParam writes the optional person, route and
 * device id sets first, then the modification type, then a timedDialplans element that holds each
 * entry's fields in list order. Null fields are left out, but each entry's dialplan id is always
 * written.
 */
using System.Text;
using Velrovo.UniConnect.Crown.ApiParams;

namespace Velrovo.UniConnect.Crown.CommandParams;

/// <summary>
/// Describes a timed dialplan, mainly to do away with keeping track of nullability in long parameter lists. 
/// </summary>
public class TimedDialplan
{
	public DateTime? StartDate { get; set; }

	public DateTime? EndDate { get; set; }

	public DateTime? StartTime { get; set; }

	public DateTime? EndTime { get; set; }

	public bool? DayTypeMo { get; set; }

	public bool? DayTypeTu { get; set; }

	public bool? DayTypeWe { get; set; }

	public bool? DayTypeTh { get; set; }

	public bool? DayTypeFr { get; set; }

	public bool? DayTypeSa { get; set; }

	public bool? DayTypeSu { get; set; }

	public bool? DayTypeHoliday { get; set; }

	/// <summary>
	/// Always written as dialplanId because a long cannot be null, so an unset id is sent as 0.
	/// </summary>
	public long DialplanId { get; set; }

}

/// <summary>
/// <inheritdoc cref="Command.ChangeTimedDialplans"/>
/// </summary>
public class ChangeTimedDialplansParam : CommandParam
{
    internal override string GetCommandTagsXml()
    {
        var s = new StringBuilder();
        // A null id set adds nothing; otherwise that set's own ToStringXml output is appended.
        s.Append(PersonIds?.ToStringXml() ?? "");
        s.Append(RouteIds?.ToStringXml() ?? "");
        s.Append(DeviceIds?.ToStringXml() ?? "");
        s.Append(NullableStringXml(ModificationType, "type"));
        // The wrapper is written even for a null or empty list, so the body then holds an empty
        // timedDialplans element.
        s.Append("<timedDialplans>");
        if (TimedDialplans != null)
            foreach (var td in TimedDialplans)
            {
                // Entries get no wrapper of their own, so their fields run back to back: two
                // entries emit two dialplanId tags in sequence.
                s.Append(NullableStringXml(td.StartDate, "startDate"))
                  .Append(NullableStringXml(td.EndDate, "endDate"))
                  .Append(NullableStringXml(td.StartTime, "startTime"))
                  .Append(NullableStringXml(td.EndTime, "endTime"))
                  .Append(NullableStringXml(td.DayTypeMo, "dayTypeMo"))
                  .Append(NullableStringXml(td.DayTypeTu, "dayTypeTu"))
                  .Append(NullableStringXml(td.DayTypeWe, "dayTypeWe"))
                  .Append(NullableStringXml(td.DayTypeTh, "dayTypeTh"))
                  .Append(NullableStringXml(td.DayTypeFr, "dayTypeFr"))
                  .Append(NullableStringXml(td.DayTypeSa, "dayTypeSa"))
                  .Append(NullableStringXml(td.DayTypeSu, "dayTypeSu"))
                  .Append(NullableStringXml(td.DayTypeHoliday, "dayTypeHoliday"))
                  .Append(NullableStringXml(td.DialplanId, "dialplanId"));
            }

        s.Append("</timedDialplans>");
        return s.ToString();
    }

    public ModificationType ModificationType { get; set; } = ModificationType.Replace;
    
    /// <inheritdoc cref="TimedDialplan"/>
    /// <seealso cref="TimedDialplan"/>
    public List<TimedDialplan> TimedDialplans { get; set; } = [];
    public PersonIds? PersonIds { get; set; }
    public RouteIds? RouteIds { get; set; }
    public DeviceIds? DeviceIds { get; set; }
}
