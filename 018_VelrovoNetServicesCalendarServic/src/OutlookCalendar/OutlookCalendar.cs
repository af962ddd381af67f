/*
 * Looks up, through Outlook COM interop, the appointment in the default calendar folder that
 * covers a given moment, and returns its start and end as a CalendarItem or null. GetActiveEntry
 * opens a MAPI namespace and walks the items sorted by end time, skipping cancelled and free
 * entries. It hands recurring items to CheckRecurrent, which checks the series' exceptions first
 * and then its recurrence type, using IsMonthHit and IsWeekMatch. The first item found to cover
 * the moment ends the walk. Failures are logged and turned into null, and COM objects are released
 * in finally blocks, with the session logged off last.
 */
using System;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;

using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.Net.Services.CalendarService.OutlookCalendar;

/// <summary>
/// Represents an Outlook calendar.
/// </summary>
public class OutlookCalendar : ICalendarProvider
{
    /// <summary>
    /// Gets the active calendar item at the specified time/date.
    /// </summary>
    /// <param name="dateTime">The time/date to check for active calendar items.</param>
    /// <returns>The active calendar item, or null if there are no active calendar items.</returns>
    public CalendarItem? GetActiveEntry(DateTime dateTime)
    {
        CalendarItem? result = null;
        Outlook.Application? outlookApplication = null;
        Outlook.NameSpace? outlookNamespace;

        try
        {
            outlookApplication = new Outlook.Application();
            outlookNamespace = outlookApplication.GetNamespace("MAPI");
        }
        catch (Exception e)
        {
            Log.Error("Error getting Outlook namespace.", tag: Tag.Outlook, exception: e);
            // A failure to reach Outlook gives null, which callers cannot tell apart from an empty
            // calendar.
            return null;
        }
        finally
        {
            // The application proxy is released here once the namespace has been taken from it;
            // only the namespace is used after this block.
            if (outlookApplication is not null && Marshal.IsComObject(outlookApplication))
            {
                Marshal.ReleaseComObject(outlookApplication);
            }
        }

        // Starting at null lets the outer finally release only the objects that were actually
        // obtained.
        Outlook.MAPIFolder calendarFolder = null!;
        Outlook.Items calendarItems = null!;
        try
        {
            calendarFolder = outlookNamespace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar);
            calendarItems = calendarFolder.Items;
            // IncludeRecurrences takes effect only on a collection sorted by Start, so after the
            // sort by end a recurring series stays one item, which CheckRecurrent matches.
            calendarItems.IncludeRecurrences = true;

            // With the items ordered by end, the first item found to cover the query time wins, so
            // among plain covering items the one ending soonest is returned.
            calendarItems.Sort("end");
            Log.Debug(message: $"Outlook calendar: [{calendarItems.Count}] entries to iterate.", tag: Tag.Calendar);
            foreach (var item in calendarItems)
            {
                if (item is not Outlook.AppointmentItem appointment)
                {
                    continue;
                }

                try
                {
                    // Cancelled meetings and entries shown as free never count as active, whatever
                    // their times.
                    if (appointment.MeetingStatus.HasFlag(Outlook.OlMeetingStatus.olMeetingCanceled)
                     || appointment.MeetingStatus.HasFlag(Outlook.OlMeetingStatus.olMeetingReceivedAndCanceled)
                     || appointment.BusyStatus == Outlook.OlBusyStatus.olFree)
                    {
                        continue;
                    }

                    // A recurring match returns at once; the times come from the exception item
                    // when there is one, otherwise they are rebuilt below.
                    if (CheckRecurrent(appointment, dateTime, out var newAppointmentItem))
                    {
                        if (newAppointmentItem != null)
                        {
                            result = new CalendarItem(newAppointmentItem.Start, newAppointmentItem.End);
                        }
                        else
                        {
                            // Only the hour and minute of the series' start and end are used,
                            // placed on the queried day; seconds become zero.
                            var from = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, appointment.Start.Hour, appointment.Start.Minute, 0);
                            var to = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, appointment.End.Hour, appointment.End.Minute, 0);
                            result = new CalendarItem(from, to);
                        }

                        break;
                    }

                    // An item starting after the query time is skipped; a longer one that started
                    // earlier can still end later and cover the query time.
                    if (appointment.Start > dateTime)
                    {
                        continue;
                    }

                    if (appointment.End < dateTime)
                    {
                        continue;
                    }

                    result = new CalendarItem(appointment.Start, appointment.End);

                    break;
                }
                catch (Exception e)
                {
                    // One failing item ends the whole scan with null instead of moving on to the
                    // next item.
                    Log.Error(message:"Error looping through calendar-items,", tag: Tag.Calendar, exception: e);
                    return null;
                }
                finally
                {
                    // Each item is closed with its changes discarded and released inside the loop,
                    // so COM references do not pile up over a long calendar.
                    appointment.Close(Outlook.OlInspectorClose.olDiscard);
                    if (appointment != null && Marshal.IsComObject(appointment))
                    {
                        Marshal.ReleaseComObject(appointment);
                    }
                }
            }

            Log.Debug(message: "Outlook calendar finished iteration.", tag: Tag.Calendar);

            return result;
        }
        catch (Exception e)
        {
            Log.Error(message: "Error processing outlook calendar.", tag: Tag.Calendar, exception:e);
            return null;
        }
        finally
        {
            // Cleanup runs in reverse order of acquisition; its errors are logged and swallowed so
            // they do not replace the value already returned.
            try
            {
                if (calendarItems is not null && Marshal.IsComObject(calendarItems))
                {
                    Marshal.ReleaseComObject(calendarItems);
                }

                if (calendarFolder is not null && Marshal.IsComObject(calendarFolder))
                {
                    Marshal.ReleaseComObject(calendarFolder);
                }

                if (outlookNamespace is not null)
                {
                    outlookNamespace.Session.Logoff();
                    if (Marshal.IsComObject(outlookNamespace))
                        Marshal.ReleaseComObject(outlookNamespace);
                }
            }
            catch (Exception e)
            {
                Log.Error(message: "Error logging off Outlook-Session.", tag: Tag.Calendar, exception:e);
            }
        }
    }

    /// <summary>
    /// Returns true when a recurring series has an occurrence spanning now. newAppointmentItem is
    /// set only when the match comes from an exception item; true with null tells the caller to
    /// build the times from the series.
    /// </summary>
    private bool CheckRecurrent(Outlook.AppointmentItem item, DateTime now, out Outlook.AppointmentItem? newAppointmentItem)
    {
        newAppointmentItem = null;
        if (!item.IsRecurring)
        {
            return false;
        }

        var pattern = item.GetRecurrencePattern();
        // The bounds are compared by date alone, so a query on the pattern's last day still
        // counts.
        if (pattern.PatternStartDate > now.Date || pattern.PatternEndDate < now.Date)
        {
            return false;
        }

        // An exception whose original date is today decides the result outright: if deleted there
        // is no meeting, otherwise its own times must span now. Other non-deleted exceptions still
        // match if their own times span now.
        foreach (Outlook.Exception exception in pattern.Exceptions)
        {
            if (exception.OriginalDate.Date == now.Date)
            {
                if (exception.Deleted)
                {
                    return false;
                }

                var exceptionItem = exception.AppointmentItem;
                if (exceptionItem is not null && exceptionItem.Start <= now && exceptionItem.End > now)
                {
                    newAppointmentItem = exceptionItem;
                    return true;
                }

                return false;
            }

            if (exception.Deleted)
            {
                continue;
            }

            var itemException = exception.AppointmentItem;
            if (itemException is null || itemException.Start > now || itemException.End <= now)
            {
                continue;
            }

            newAppointmentItem = itemException;
            return true;
        }

        var isMatch = false;
        switch (pattern.RecurrenceType)
        {
            case Outlook.OlRecurrenceType.olRecursDaily:
                // Example: queried 6 days after the start with Interval 3 gives 6 % 3 = 0, a
                // match; an Interval of 0 or 1 matches every day.
                isMatch = pattern.Interval <= 1 || ((now - item.Start).Days % pattern.Interval) == 0;
                break;

            case Outlook.OlRecurrenceType.olRecursMonthly:
                // Monthly occurrences must fall on the same day of the month as the series start.
                if (item.Start.Day == now.Day)
                {
                    isMatch = IsMonthHit(item, pattern, now);
                }

                break;

            case Outlook.OlRecurrenceType.olRecursMonthNth:
                if (IsMonthHit(item, pattern, now))
                {
                    isMatch = IsWeekMatch(pattern, now);
                }

                break;

            case Outlook.OlRecurrenceType.olRecursWeekly:
                // Two to the power of the weekday gives that weekday's bit in DayOfWeekMask:
                // Sunday is 1, Monday 2 and Wednesday 8.
                var dayOfWeek = Convert.ToInt32(Math.Pow(2, (int)now.DayOfWeek));
                if (((int)pattern.DayOfWeekMask & dayOfWeek) == dayOfWeek)
                {
                    if (pattern.Interval > 1)
                    {
                        var day = (now - item.Start).Days;
                        // Counts whole weeks since the start's week. Example: a start on a Monday
                        // with Interval 2, queried 14 days later, gives (14 + 1 - 1) / 7 = 2 and 2
                        // % 2 = 0, a match; 7 days later gives 1, so no match.
                        isMatch = ((day + (int)item.Start.DayOfWeek - 1) / 7 % pattern.Interval) == 0;
                    }
                    else
                    {
                        isMatch = true;
                    }
                }

                break;

            case Outlook.OlRecurrenceType.olRecursYearly:
                if (pattern.MonthOfYear == now.Month && pattern.DayOfMonth == now.Day)
                {
                    // Interval divided by 12 is used as the step in years; with 24 the step is 2,
                    // so only years an even count from the start year match.
                    isMatch = ((now.Year - item.Start.Year) % (pattern.Interval / 12)) == 0;
                }

                break;

            case Outlook.OlRecurrenceType.olRecursYearNth:
                if (pattern.MonthOfYear == now.Month && ((now.Year - item.Start.Year) % (pattern.Interval / 12)) == 0)
                {
                    isMatch = IsWeekMatch(pattern, now);
                }

                break;

            default:
                Log.Error(message:$"Unknown OlRecurrenceType [\"{pattern.RecurrenceType}\"].", tag: Tag.Calendar);
                break;
        }

        if (isMatch)
        {
            // Once the day matches, the time of day must lie from the series start up to, but not
            // including, its end.
            if (item.Start.TimeOfDay <= now.TimeOfDay)
            {
                return item.End.TimeOfDay > now.TimeOfDay;
            }

            return false;
        }

        return false;
    }

    private static bool IsWeekMatch(Outlook.RecurrencePattern pattern, DateTime now)
    {
        // The week of the month is (Day - 1) / 7 + 1, so day 15 is in week 3. Instance 5 also
        // matches any day in the month's final seven days, since adding 7 days then changes the
        // month.
        var dayOfWeek = Convert.ToInt32(Math.Pow(2, (int)now.DayOfWeek));
        return (((int)pattern.DayOfWeekMask & dayOfWeek) == dayOfWeek) && (((now.Day - 1) / 7) + 1 == pattern.Instance || (pattern.Instance == 5 && now.AddDays(7).Month != now.Month));
    }

    private static bool IsMonthHit(Outlook.AppointmentItem item, Outlook.RecurrencePattern pattern, DateTime now)
    {
        // Steps from the first of the start month in jumps of Interval months. Example: a March
        // start with Interval 2 queried in July visits March, May and July, a hit; a June query is
        // never reached and misses.
        if (pattern.Interval > 1)
        {
            for (var month = new DateTime(item.Start.Year, item.Start.Month, 1); month <= now; month = month.AddMonths(pattern.Interval))
            {
                if (month.Year == now.Year && month.Month == now.Month)
                {
                    return true;
                }
            }
        }
        else
        {
            // An Interval of 1 or less matches every month.
            return true;
        }

        return false;
    }
}
