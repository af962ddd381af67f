/*
 * Turns a logging event into text, given the appender's level.
 */
namespace  Velrovo.Platform.Logging;

public interface ILayout
{
    string Format(Level appenderLevel, LoggingEvent loggingEvent);
}
