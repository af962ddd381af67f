using System;

namespace Velrovo.Net.Services.CalendarService;

/// <summary>
///     Represents event data for an appointment event.
/// </summary>
public class AppointmentStartedEventArgs : EventArgs
{
    /// <summary>
    ///     Gets the due time of the appointment.
    /// </summary>
    /// <value>
    ///     The <see cref="DateTime"/> representing the due time of the appointment.
    /// </value>
    public DateTime DueTo { get; private set; }

    /// <summary>
    ///     Represents event data for an appointment event.
    /// </summary>
    /// <param name="dueTo"> The due time of the appointment. </param>
    public AppointmentStartedEventArgs(DateTime dueTo)
    {
        // The value is stored unchanged, with no check that it lies after the moment the event is
        // raised or after any start time.
        DueTo = dueTo;
    }
}
