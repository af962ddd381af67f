/*
 * Writes each event as one formatted line to a single UTF-8 file, flushes after every write, and
 * releases the file on dispose. It reports that it cannot take snapshots.
 */
using System;
using System.IO;
using System.Text;

namespace Velrovo.Platform.Logging;

public class SingleFileAppender : AppenderBase, IDisposable
{
    private readonly StreamWriter currentStream;

    private readonly ILayout layout = new DefaultLayout();
    
    private bool disposedValue;

    public SingleFileAppender(string filename, bool resetFile = true)
    {
        // With resetFile true, append is false, so an existing file is truncated. With false, new
        // lines go after the existing content.
        currentStream = new StreamWriter(filename, !resetFile, Encoding.UTF8);
    }

    public override bool CanSnapshot => false;

    protected override void AppendFilteredEvent(LoggingEvent loggingEvent)
    {
        currentStream.WriteLine(layout.Format(Level, loggingEvent));
        // Flushing after each line keeps the file current, at the cost of one write per event.
        currentStream.Flush();
    }

    protected virtual void Dispose(bool disposing)
    {
        // This flag makes repeated Dispose calls do nothing.
        if (!disposedValue)
        {
            if (disposing)
            {
                currentStream.Dispose();
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method.
        Dispose(disposing: true);
    }
}
