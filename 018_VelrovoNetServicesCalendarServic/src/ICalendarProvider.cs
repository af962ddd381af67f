using System;

namespace Velrovo.Net.Services.CalendarService;

/// <summary>
///     The ICalendarProvider interface represents a provider for calendars.
///     Implement this interface to provide your own calendar provider.
/// </summary>
public interface ICalendarProvider
{
    /// <summary>
    ///     Gets the active entry of the calendar at the specified time/date.
    /// </summary>
    /// <param name="dateTime">The time/date to retrieve the active entry from.</param>
    /// <returns>The active entry of the calendar at the specified time/date, or null if there are no active entries.</returns>
    CalendarItem? GetActiveEntry(DateTime dateTime);
}
