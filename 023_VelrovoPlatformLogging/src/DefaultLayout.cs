/*
 * Turns an event into text: the trimmed message plus any exception text is split into lines. Each
 * line gets its own prefix of time, thread id, level letter, context and error code, so multi-line
 * output stays attributable, and only the first line carries the tag. FormatLine joins the
 * non-null pieces with single spaces, and the protected virtual formatters let subclasses change
 * any piece.
 */
using System;
using System.Text;

namespace Velrovo.Platform.Logging
{
    public class DefaultLayout : ILayout
    {
        public virtual string Format(Level appenderLevel, LoggingEvent loggingEvent)
        {
            // A null message becomes an empty string, so an event with neither message nor
            // exception still yields one prefixed line.
            var sb = new StringBuilder((loggingEvent.Message?.Trim() ?? ""));
            if (loggingEvent.Exception != null)
                sb.AppendLine().Append(AppenderBase.GetFormattedExceptionText(loggingEvent.Exception));

            var formattedMessage = new StringBuilder();
            // Both CRLF and LF are split on, and empty lines are kept and still prefixed; "a\nb"
            // gives two lines, only the first tagged.
            var messageLines = sb.ToString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);

            formattedMessage.Append(FormatLine(loggingEvent.Level, loggingEvent.ManagedThreadId, loggingEvent.TimePoint, loggingEvent.Context, loggingEvent.ErrorCode, messageLines[0], loggingEvent.Tag));

            for (int i = 1; i < messageLines.Length; i++)
            {
                formattedMessage.AppendLine().Append(FormatLine(loggingEvent.Level, loggingEvent.ManagedThreadId, loggingEvent.TimePoint, loggingEvent.Context, loggingEvent.ErrorCode, messageLines[i], null));
            }

            return formattedMessage.ToString();
        }

        protected virtual string FormatTimePoint(DateTime timePoint)
            => $"{timePoint.ToString()}.{timePoint.Millisecond:D3}";

        /// <summary>
        /// Pads to at least four digits: thread 7 becomes 0007.
        /// </summary>
        protected virtual string FormatManagedThreadId(int managedThreadId)
            => $"{managedThreadId:D4}";

        protected virtual string FormatContext(IContext context)
        {
            if (context == null)
                return null;

            return context.GetFormattedString();
        }

        protected virtual string FormatErrorCode(string errorCode)
            => errorCode;
            
        protected virtual string FormatLine(Level level, int managedThreadId, DateTime timePoint, IContext context, string errorCode, string line, object tag = null)
        {
            var sb = new StringBuilder();

            AppendWithWhitespace(sb, FormatTimePoint(timePoint));
            AppendWithWhitespace(sb, FormatManagedThreadId(managedThreadId));
            AppendWithWhitespace(sb, level.AsString());
            AppendWithWhitespace(sb, FormatContext(context));
            AppendWithWhitespace(sb, FormatErrorCode(errorCode));
            if (tag != null) AppendWithWhitespace(sb, "[" + tag.ToString() + "]");
            AppendWithWhitespace(sb, line);
            return sb.ToString();
        }

        private void AppendWithWhitespace(StringBuilder sb, string text)
        {
            if (text != null)
            {
                // A null piece is skipped entirely, so no double space appears where context or
                // error code is absent.
                if (sb.Length > 0) sb.Append(' ');
                sb.Append(text);
            }
        }
    }
}
