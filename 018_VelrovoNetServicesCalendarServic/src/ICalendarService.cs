using System;

namespace Velrovo.Net.Services.CalendarService;

/// <summary>
///     Represents an interface for a calendar service.
/// </summary>
public interface ICalendarService : IDisposable
{
    /// <summary>
    ///     Event that is raised when an appointment has started.
    /// </summary>
    event EventHandler<AppointmentStartedEventArgs>? AppointmentStarted;

    /// <summary>
    ///     Event handler that is triggered when an appointment has ended.
    /// </summary>
    event EventHandler? AppointmentEnded;

    /// <summary>
    ///     Starts the calendar service.
    /// </summary>
    /// <remarks>
    ///     This method initializes the calendar service and starts the process of monitoring and polling the calendar providers for appointments.
    ///     Once started, the calendar service will raise the <see cref="AppointmentStarted"/> event when an appointment is about to start and the <see cref="AppointmentEnded"/> event when an appointment has ended.
    /// </remarks>
    void Start();

    /// <summary>
    ///     Stops the calendar service if it is currently running.
    /// </summary>
    /// <remarks>
    ///     This method can be called to stop the calendar service.
    ///     When called, the service will stop monitoring and polling calendar providers for appointments.
    ///     It is recommended to call this method before disposing of the service instance.
    /// </remarks>
    void Stop();

    /// <summary>
    /// Checks the calendar and starts polling if necessary.
    /// </summary>
    void CheckAndStart();
}
