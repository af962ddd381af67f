/*
 * Contract for log sinks: a level, event appending, optional directory snapshots.
 */
namespace Velrovo.Platform.Logging;

public interface IAppender
{
    Level Level { get; set; }

    void Append(LoggingEvent loggingEvent);

    bool CanSnapshot { get; }

    void Snapshot(string directory);
}
