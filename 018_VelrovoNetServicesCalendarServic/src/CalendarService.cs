/*
 * Polls a calendar provider on a background task and raises events when an appointment begins or
 * ends. Start launches the loop with a token from the shared CancellationTokenSource, Stop cancels
 * it, and CheckAndStart stops the loop, checks the present moment, raises whichever event the
 * state change calls for, then starts the loop again. The loop looks six minutes ahead, follows
 * back-to-back entries to find where the chain ends, waits for the first start and raises
 * AppointmentStarted, otherwise raises AppointmentEnded when leaving an appointment. The
 * isInAppointment and serviceRunning flags are shared by callers and the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using static Velrovo.Net.Services.CalendarService.CalendarItem;

namespace Velrovo.Net.Services.CalendarService
{
	public class CalendarService : ICalendarService, IDisposable
	{
		#region Events
		public event EventHandler<AppointmentStartedEventArgs> AppointmentStarted;
		protected virtual void OnAppointmentStarted(AppointmentStartedEventArgs e)
		{
			Log.Debug($"Raising event \"{nameof(AppointmentStarted)}\".");
			AppointmentStarted?.Invoke(this, e);
		}

		public event EventHandler AppointmentEnded;
		protected virtual void OnAppointmentEnded(EventArgs e)
		{
			Log.Debug($"Raising event \"{nameof(AppointmentEnded)}\".");
			AppointmentEnded?.Invoke(this, e);
		}
        #endregion

		private bool isInAppointment;
		/// <summary>
		/// Replaced on Start only once cancelled, so a stopped loop keeps its cancelled token while
		/// a restarted loop gets a fresh one.
		/// </summary>
		private CancellationTokenSource stopToken = new CancellationTokenSource();
		private readonly ICalendarProvider calendarProvider;
		private bool serviceRunning;

		private readonly object lockObject = new object();
		public CalendarService(ICalendarProvider calendarProvider)
		{
			this.calendarProvider = calendarProvider;
		}

        public void Start()
		{
			lock (lockObject)
			{
				if (serviceRunning)
					return;
				Log.Debug($"Starting {nameof(CalendarService)}. calendarProvider=\"{calendarProvider.GetType()}\".");
				serviceRunning = true;
				if (stopToken.IsCancellationRequested)
					stopToken = new CancellationTokenSource();
				var token = stopToken.Token;
				// The loop captures this token rather than reading the field, so replacing the
				// source on a later Start does not revive a stopped loop.
				Task.Run(async () => await CalendarCheck(token));
			}
		}
		
		public void Stop()
		{
			lock (lockObject)
			{
				if (!serviceRunning)
					return;
				Log.Debug($"Stopping {nameof(CalendarService)}.");
				serviceRunning = false;
				stopToken.Cancel();
			}
		}

        /// <summary>
        /// Chekcs if the calendar should be checked and starts appontment if needed.
        /// </summary>
        public void CheckAndStart()
		{
			Stop();
			// Checks the present moment, not the six-minute lookahead, so events fire without
			// waiting for the start time.
			var current = calendarProvider.GetActiveEntry(DateTime.Now);
			if (current == null && isInAppointment)
			{
				isInAppointment = false;
				OnAppointmentEnded(EventArgs.Empty);
			}
			if (current != null && !isInAppointment)
            {
				isInAppointment = true;
				OnAppointmentStarted(new AppointmentStartedEventArgs(current.To));
			}
			Start();
		}

		/// <summary>
		/// Check next 6 minutes for appontments.
		/// </summary>
		private async Task CalendarCheck(CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{
				var to = DateTime.Now.AddMinutes(6);
				var current = calendarProvider.GetActiveEntry(to);
				TimeSpan calculatedRunIn;
				if (current != null)
				{
					Log.Debug($"Found appointment within next 6 minutes: startTime:{current.From}; endTime:{current.To};", tag: Tag.Debug);
					isInAppointment = true;
					//Check for follow-up appointments
					var from = current.From;
					to = current.To;
					var firstEnd = current.To;
					// Probes one minute past each end; for 10:00-10:30 and 10:31-11:00, the probe
					// at 10:31 finds the second, the probe at 11:01 finds nothing, so to becomes
					// 11:00.
					while (current != null)
					{
						Log.Debug($"Checking for follow-up appointment. timestamp {to} + 1 min", tag: Tag.Debug);
						to = current.To;
						current = calendarProvider.GetActiveEntry(to.AddMinutes(1));
						if (current != null)
							Log.Debug($"Follow-up appointment fonund. from:{current.From}; to:{current.To};", tag: Tag.Debug);
						else
							Log.Debug($"No follow-up appointment. appointment(series) end at [{to}].", tag: Tag.Debug);
					}
					try
					{
						// Convert.ToInt32 throws if the start is further away than int
						// milliseconds allow; the catch below logs it and carries on without
						// waiting.
						var delay = Convert.ToInt32((from - DateTime.Now).TotalMilliseconds);
						if (delay > 0)
						{
							Log.Debug($"Raising event [\"{nameof(AppointmentStarted)}\"] in [{delay}]ms.", tag: Tag.Debug);
							try
							{
								// Cancellation throws here, is caught and logged, and the
								// serviceRunning check below then suppresses the event.
								await Task.Delay(delay, token);
							}
							catch
							{
								Log.Warn($"Calendar check aborted while waiting for appointment to start.");
							}
						}
					}
					catch (Exception ex)
					{
						Log.Error($"Error calculating the start time of the appointment. from:{from};", tag: Tag.Debug, exception: ex);
					}
					// Measured from the first entry's end, not the chain's, so the loop wakes
					// again once the first entry ends.
					calculatedRunIn = firstEnd - DateTime.Now;
					if (serviceRunning)
						OnAppointmentStarted(new AppointmentStartedEventArgs(to));
				}
				else
				{
					if (isInAppointment)
					{
						isInAppointment = false;
						OnAppointmentEnded(EventArgs.Empty);
					}
					// Five minutes is shorter than the six-minute lookahead, so a start is noticed
					// at least a minute before it happens.
					calculatedRunIn = new TimeSpan(0, 5, 0);
				}
				// A non-positive wait, such as an entry already ended, makes the loop recheck at
				// once.
				if (serviceRunning && calculatedRunIn.TotalMilliseconds > 0)
				{
					Log.Debug($"{nameof(CalendarService)} checking again at [{DateTime.Now.Add(calculatedRunIn).ToString("yyyy-MM-dd HH:mm:ss.ff")}].", tag: Tag.Debug);
					try
					{
						await Task.Delay(calculatedRunIn, token);
					}
					catch
					{
						Log.Warn($"Calendar check aborted while waiting for next check cycle.");
					}
				}
			}
		}

		#region Dispose Member
		private bool disposedValue;
		protected virtual void Dispose(bool disposing)
		{
			// The flag makes repeat calls do nothing.
			if (!disposedValue)
			{
				lock (lockObject)
				{
					if (disposing)
					{
						Log.Debug($"Disposing {nameof(CalendarService)}.", tag: Tag.Info);
						Stop();
					}
					disposedValue = true;
				}
			}
		}
		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
