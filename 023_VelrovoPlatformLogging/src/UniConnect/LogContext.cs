using System.Threading;
using Velrovo.Platform.Logging;

namespace Velrovo.UniConnect.Logging
{
    /// <summary>
    /// Context of a log line: the thread that wrote it.
    /// </summary>
    public class LogContext : IContext
    {
        public string GetFormattedString()
        {
            Thread thread = Thread.CurrentThread;
            return $"thread={thread.ManagedThreadId} \"{thread.Name}\";";
        }
    }
}
