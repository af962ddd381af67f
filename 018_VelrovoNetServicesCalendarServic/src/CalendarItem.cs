using System;

namespace Velrovo.Net.Services.CalendarService;

/// <summary>
/// Represents a calendar item.
/// </summary>
public class CalendarItem
{
    /// <summary>
    ///     Gets the start date and time of the calendar item.
    /// </summary>
    /// <value>
    ///     The start date and time of the calendar item.
    /// </value>
    public DateTime From { get; private set; } = new DateTime(0);

    /// <summary>
    /// Gets the end date and time of the calendar item.
    /// </summary>
    /// <value>
    /// The date and time when the calendar item ends.
    /// </value>
    public DateTime To { get; private set; } = new DateTime(0);

    /// <summary>
    ///     Represents a calendar item with a start and end date and time.
    /// </summary>
    /// <param name="from"> The start date and time of the calendar item. </param>
    /// <param name="to"> The end date and time of the calendar item. </param>
    public CalendarItem(DateTime from, DateTime to)
    {
        // No check that from precedes to, so a caller can build an inverted or zero-length item;
        // both values are kept exactly as given.
        From = from;
        To = to;
    }
}
