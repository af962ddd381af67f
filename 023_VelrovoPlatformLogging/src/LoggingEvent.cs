/*
 * Holds one log record: the caller's level, message, tag and source location, plus the process id,
 * thread id, thread name and local time taken when the object is constructed. Context, error code,
 * exception and time can still be set afterwards.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Velrovo.Platform.Logging;

public class LoggingEvent
{
    public Level Level { get; private set; }

    public object Tag { get; private set; }

    public string Message { get; private set; }

    public IContext Context { get; set; }

    public string ErrorCode { get; set; }

    public Exception Exception { get; set; }

    /// <summary>
    /// These initializers run at construction, so the ids describe the thread that creates the
    /// event, not the one that later writes it.
    /// </summary>
    public int ProcessId { get; private set; } = Process.GetCurrentProcess().Id;

    public int ManagedThreadId { get; private set; } = Thread.CurrentThread.ManagedThreadId;

    public string ManagedThreadName { get; private set; }

    public DateTime TimePoint { get; set; } = DateTime.Now;

    public string SourceMemberName { get; private set; }

    public string SourceFilePath { get; private set; }

    public int SourceLineNumber { get; private set; }

    public LoggingEvent(Level level, string message, string sourceMemberName, string sourceFilePath, int sourceLineNumber, object tag = null)
    {
        // Reading the thread name is guarded, so any failure or a null name gives an empty string.
        try
        {
            ManagedThreadName = Thread.CurrentThread.Name ?? "";
        }
        catch
        {
            ManagedThreadName = "";
        }

        Level = level;
        Message = message;
        SourceMemberName = sourceMemberName;
        SourceFilePath = sourceFilePath;
        SourceLineNumber = sourceLineNumber;
        Tag = tag;
    }
}
