/*
 * Keeps an ordered list of appenders beside a parallel list holding the last exception each
 * raised, and fans every logged event out to them under one lock. An appender whose slot holds an
 * exception is skipped until ResetLastException clears it. Snapshot collects the appenders that
 * can snapshot and sets a flag that makes Log drop events. It then runs their snapshots outside
 * the main lock and clears the flag, while a second lock serialises snapshots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Velrovo.Platform.Logging
{
    /// <summary>
    /// <para>
    /// Default implementation of the ILogger interface.
    /// Provides appender management and forwards logging requests to all valid appenders.
    /// Appenders that raise exceptions will be blocked.
    /// </para>
    /// <para>
    /// This class is thread safe.
    /// </para>
    /// </summary>
	public class Logger : ILogger
    {
        public void AddAppender(IAppender appender)
        {
            lock (locker)
            {
                // Duplicates are ignored; adding to both lists keeps them the same length, so
                // index i in one matches index i in the other.
                if (!appenders.Contains(appender))
                {
                    appenders.Add(appender);
                    lastExceptions.Add(null);
                }
            }
        }
        
        public void RemoveAppender(IAppender appender)
        {
            lock (locker)
            {
                var index = appenders.IndexOf(appender);
                if (index != -1)
                {
                    appenders.RemoveAt(index);
                    // Both lists are shortened at the same index to keep each appender paired with
                    // its exception.
                    lastExceptions.RemoveAt(index);
                }
            }
        }

        public void ClearAppenders()
        {
            lock (locker)
            {
                appenders.Clear();
                lastExceptions.Clear();
            }
        }
        
        public bool AppenderExists(IAppender appender)
        {
            lock (locker)
            {
                return appenders.Contains(appender);
            }
        }

        public bool AppenderExists(Type appenderType)
        {
            lock (locker)
            {
                // Compares exact runtime types, so a subclass of appenderType does not count.
                return appenders.Exists((IAppender appender) => appender.GetType() == appenderType);
            }
        }
        
        public Exception GetLastException(IAppender appender)
        {
            lock (locker)
            {
                var index = appenders.IndexOf(appender);
                if (index != -1)
                {
                    return lastExceptions[index];
                }
                else
                {
                    // Null here means either an unknown appender or one that has not failed.
                    return null;
                }
            }
        }

        public void ResetLastException(IAppender appender)
        {
            lock (locker)
            {
                var index = appenders.IndexOf(appender);
                if (index != -1)
                {
                    lastExceptions[index] = null;
                }
            }
        }

        public void Log(Level level,
                        string message,
                        IContext context = null,
                        object tag = null,
                        string errorCode = null,
                        Exception exception = null,
                        [CallerMemberName] string sourceMemberName = "",
                        [CallerFilePath] string sourceFilePath = "",
                        [CallerLineNumber] int sourceLineNumber = 0)
        {
            lock (locker)
            {
                if (creatingSnapshot)
                {
                    // omit logging during snapshot creation as the AsyncAppender
                    // might need to log something to create the snapshot
                    return;
                }

                // The event is built once, and the same instance goes to every appender.
                var logEvent = new LoggingEvent(level, message, sourceMemberName, sourceFilePath, sourceLineNumber, tag);
                logEvent.Context = context;
                logEvent.ErrorCode = errorCode;
                logEvent.Exception = exception;

                for (int i = 0; i < appenders.Count; i++)
                {
                    if (lastExceptions[i] == null) // Deactivate an appender that raised an exception
                    {
                        var appender = appenders[i];

                        try
                        {
                            appender.Append(logEvent);
                        }
                        catch (Exception e)
                        {
                            // The exception is recorded before it is logged because the recursive
                            // Log call re-enters this lock (Monitor locks are re-entrant). That
                            // call then skips the failing appender, so it cannot fail again in a
                            // loop, and the other appenders receive the error report.
                            lastExceptions[i] = e;
                            Log(Level.Error, $"An appender raised an exception: AppenderType=\"{appender.GetType()}\"", context, null, null, e);
                        }
                    }
                }
            }
        }

        public void Snapshot(string directory)
        {
            lock (snapshotLock)
            {
                List<IAppender> appenders;
                lock (locker)
                {
                    Log(Level.Debug, "Starting log snapshot. All loglines will be ignored until \"Finished log snapshot\".");
                    creatingSnapshot = true;
                    // The list is copied under the lock so the snapshot loop can run without
                    // holding locker; calls to Log meanwhile return early.
                    appenders = this.appenders.Where(a => a.CanSnapshot).ToList();
                }

                try
                {
                    Directory.CreateDirectory(directory);
                    for (int i = 0; i < appenders.Count; i++)
                    {
                        var appender = appenders[i];
                        // With one snapshot-capable appender it writes straight into directory;
                        // otherwise each gets a subfolder named by position and type, e.g. index 1
                        // of type X gives "1_X".
                        string subdirectory = appenders.Count == 1 ? directory : Path.Combine(directory, $"{i}_{appender.GetType().Name}");
                        appender.Snapshot(subdirectory);    // might take a moment
                    }
                }
                finally
                {
                    // The flag is cleared in finally so a failing snapshot cannot leave Log
                    // dropping every event, and the finish marker is logged after clearing so it
                    // is not dropped.
                    lock (locker)
                    {
                        creatingSnapshot = false;
                        Log(Level.Debug, "Finished log snapshot.");
                    }
                }
            }
        }

        private readonly object locker = new object();              // for general operations and changes in either list
        private readonly object snapshotLock = new object();     // blocks several simultanious snapshots from occuring
        private readonly List<IAppender> appenders = new List<IAppender>();
        private readonly List<Exception> lastExceptions = new List<Exception>();    // contains null if no exception happened
        /// <summary>
        /// Set only while Snapshot runs; read by Log under locker.
        /// </summary>
        private bool creatingSnapshot;
    }
}
