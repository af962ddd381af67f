using Velrovo.Net.Services.CalendarService;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;
using OutlookCalendar = Velrovo.Net.Services.CalendarService.OutlookCalendar.OutlookCalendar;

namespace Backend.Tests.Connectors;

public class CalendarTests
{
    private static Outlook.AppointmentItem Appointment(DateTime start, DateTime end)
    {
        var appointment = (Outlook.AppointmentItem)new Outlook.Application().CreateItem(Outlook.OlItemType.olAppointmentItem);
        appointment.Start = start;
        appointment.End = end;
        appointment.Save();
        return appointment;
    }

    [Fact]
    public void An_outlook_appointment_that_starts_and_ends_raises_both_events()
    {
        var appointment = Appointment(DateTime.Now.AddSeconds(1), DateTime.Now.AddMinutes(7));
        using var calendar = new CalendarService(new OutlookCalendar());
        var started = new List<DateTime>();
        var ended = new ManualResetEventSlim();
        calendar.AppointmentStarted += (s, e) => { lock (started) started.Add(e.DueTo); };
        calendar.AppointmentEnded += (s, e) => ended.Set();

        calendar.Start();
        Assert.True(Wait.For(() => started.Count > 0, 10));
        Assert.Equal(appointment.End, started[0]);

        // The meeting is ended early in Outlook; the next check finds nothing running.
        appointment.Start = DateTime.Now.AddMinutes(-5);
        appointment.End = DateTime.Now.AddSeconds(-1);
        appointment.Save();
        calendar.CheckAndStart();
        Assert.True(ended.IsSet);
        Assert.Single(started);
    }

    [Fact]
    public void Recurring_series_are_active_on_the_days_their_pattern_hits()
    {
        var wednesday = new DateTime(2030, 1, 2);
        var weekly = Appointment(wednesday.AddHours(10), wednesday.AddHours(11));
        var pattern = weekly.GetRecurrencePattern();
        pattern.RecurrenceType = Outlook.OlRecurrenceType.olRecursWeekly;
        pattern.Exceptions.Add(new Outlook.Exception { OriginalDate = wednesday.AddDays(7), Deleted = true });
        var daily = Appointment(wednesday.AddHours(14), wednesday.AddHours(15));
        daily.GetRecurrencePattern().Interval = 3;
        var calendar = new OutlookCalendar();

        var hit = calendar.GetActiveEntry(wednesday.AddDays(14).AddHours(10.5));
        Assert.Equal((wednesday.AddDays(14).AddHours(10), wednesday.AddDays(14).AddHours(11)), (hit.From, hit.To));
        Assert.Null(calendar.GetActiveEntry(wednesday.AddDays(15).AddHours(10.5)));
        Assert.Null(calendar.GetActiveEntry(wednesday.AddDays(7).AddHours(10.5)));
        Assert.NotNull(calendar.GetActiveEntry(wednesday.AddDays(6).AddHours(14.5)));
        Assert.Null(calendar.GetActiveEntry(wednesday.AddDays(7).AddHours(14.5)));

        // Instance 5 of a monthly series is the last such weekday, also in a month with four.
        var lastFriday = new DateTime(2031, 1, 31);
        var monthly = Appointment(lastFriday.AddHours(10), lastFriday.AddHours(11)).GetRecurrencePattern();
        monthly.RecurrenceType = Outlook.OlRecurrenceType.olRecursMonthNth;
        monthly.Instance = 5;
        Assert.NotNull(calendar.GetActiveEntry(new DateTime(2031, 2, 28, 10, 30, 0)));
        Assert.Null(calendar.GetActiveEntry(new DateTime(2031, 2, 21, 10, 30, 0)));

        // A long meeting is found past a shorter one that starts later and ends first.
        var tuesday = new DateTime(2032, 3, 2);
        Appointment(tuesday.AddHours(9), tuesday.AddHours(12));
        Appointment(tuesday.AddHours(10.5), tuesday.AddHours(11));
        hit = calendar.GetActiveEntry(tuesday.AddHours(10));
        Assert.Equal((tuesday.AddHours(9), tuesday.AddHours(12)), (hit.From, hit.To));
    }
}
