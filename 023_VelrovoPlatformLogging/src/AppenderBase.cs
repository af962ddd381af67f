/*
 * Base for appenders: Append drops any event whose level is below the appender's Level and hands
 * the rest to the subclass's AppendFilteredEvent, while Snapshot throws unless a subclass
 * overrides it.
 */
using System;
using System.Text;

namespace Velrovo.Platform.Logging
{
    public abstract class AppenderBase : IAppender
    {
        public Level Level { get; set; }

        public void Append(LoggingEvent loggingEvent)
        {
            // Level defaults to Debug (0), so by default only events at None (-1) are dropped.
            if (loggingEvent.Level < Level)
                return;

            AppendFilteredEvent(loggingEvent);
        }

        protected abstract void AppendFilteredEvent(LoggingEvent loggingEvent);
        public abstract bool CanSnapshot { get; }

        protected internal static string GetFormattedExceptionText(Exception ex)
        {
	        if (ex == null)
	            return "";

            var sb = new StringBuilder();
	        sb.Append($"{ex.GetType().FullName}: {ex.Message}\r\n{ex.StackTrace}");

	        // Each inner exception follows a separator line, outermost first; a null exception
	        // yields an empty string.
	        while (ex.InnerException != null)
	        {
	            ex = ex.InnerException;
	            sb.Append("\r\n-------------------- Inner Exception --------------------\r\n");
	            sb.Append($"{ex.GetType().FullName}: {ex.Message}\r\n{ex.StackTrace}");
	        }

	        return sb.ToString();
	    }

        public virtual void Snapshot(string directory)
        {
            throw new InvalidOperationException("This appender does not support snapshots.");
        }
    }
}
