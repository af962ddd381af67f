using System;
using System.Diagnostics;

namespace Velrovo.Platform.Logging
{
    /// <summary>
    /// Appender that logs to the Windows EventLog. It only logs events of log level Info or higher.
    /// Info is mapped to EventLogEntryType.Information, Warn is mapped to EventLogEntryType.Warning
    /// and both Error and Fatal are mapped to EventLogEntryType.Error.
    /// </summary>
    public class EventLogAppender : AppenderBase, IDisposable
    {
        #region Public Constants
        
        /// <summary>Name of the default log event.</summary>
        public const string DefaultEventLog = "Application";

        /// <summary>Name of the default event source.</summary>
        public const string DefaultEventSource = "Application";

        #endregion

        #region Private Fields

        // Instance of the event log, which should be created only once since creation of an event log 
        // instance is expensive.
        private readonly EventLog log;

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="EventLogAppender" /> class.</summary>
        /// <param name="eventSource">Name of the event source to write entries to.</param>
        /// <param name="eventLog">Name of the EventLog to write log entries to.</param>
        public EventLogAppender(string eventSource = DefaultEventSource, string eventLog = DefaultEventLog)
        {
            // The source is only assigned here. WriteEntry registers a missing source on first
            // use, and that needs administrative rights.
            log = new EventLog(eventLog);
            log.Source = eventSource;
        }

        #endregion

        #region Properties

        /// <summary>Gets a value indicating whether this appender can snapshot; always `false`.</summary>
        public override bool CanSnapshot => false;

        #endregion

        /// <summary>
        /// Only the EventLog instance is released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (log != null)
                {
                    log.Dispose();
                }
            }
        }
        
        #region Protected Methods

        /// <summary>Appends the given filtered logging event to this event appender.</summary>
        /// <param name="loggingEvent">The appending logging event.</param>
        protected override void AppendFilteredEvent(LoggingEvent loggingEvent)
        {
            // Map Level to EventLogEntryType.
            EventLogEntryType entryType;
            
            switch (loggingEvent.Level)
            {
                case Level.Info:
                    entryType = EventLogEntryType.Information;
                    break;

                case Level.Warn:
                    entryType = EventLogEntryType.Warning;
                    break;

                case Level.Error:
                case Level.Fatal:
                    entryType = EventLogEntryType.Error;
                    break;

                // Trace, Debug and any other level are not written.
                default:
                    return;
            }

            // ErrorCode becomes the event ID when it parses as an integer. "1234" gives 1234,
            // while null, empty or "E12" give 0.
            if (!int.TryParse(loggingEvent.ErrorCode, out int eventId))
            {
                eventId = 0;
            }

            // The exception's message and stack trace follow the message on separate lines. Inner
            // exceptions are not included.
            log.WriteEntry(
                loggingEvent.Message +(loggingEvent.Exception != null ? "\r\n" + loggingEvent.Exception.Message + "\r\n" +
                loggingEvent.Exception.StackTrace : ""), entryType, eventId);
        }

        #endregion
    }
}
