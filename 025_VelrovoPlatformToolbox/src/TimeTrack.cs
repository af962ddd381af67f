/*
 * Measures elapsed wall-clock time for named sessions. StartSession registers a session and stamps
 * its start. SetCheckpoint records named time points in it and returns milliseconds since the
 * start. SessionReport renders the checkpoints so far, and CloseSession stamps the finish, removes
 * the session and returns its final report. A reader-writer lock guards the session dictionary
 * while each session's own lock guards its checkpoint table, so checkpoints can be added
 * concurrently under the shared read lock. An unknown session name yields -1 or a "does not exist"
 * text rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Velrovo.Platform.Toolbox
{
    public static class TimeTrack
    {
        #region Private/Internal Fields

        /// <summary>
        /// Open sessions keyed by name; entries are added only by StartSession and removed only by
        /// CloseSession.
        /// </summary>
        private static readonly Dictionary<string, TimeTrackSession> sessions = new Dictionary<string, TimeTrackSession>();

        /// <summary>
        /// Write lock for adding and removing sessions, read lock for lookups that only touch a
        /// session's own state.
        /// </summary>
        private static readonly ReaderWriterLockSlim locker = new ReaderWriterLockSlim();

        #endregion

        #region Private Classes

        class TimeTrackSession
        {
            #region Public Members

            public string Name { get; set; }

            /// <summary>
            /// Set once when the session object is created; all offsets below are measured from it
            /// in 100-nanosecond ticks.
            /// </summary>
            public long Started { get; } = DateTime.Now.Ticks;

            public long Finished { get; set; }

            #endregion

            #region Private/Internal Fields

            /// <summary>
            /// Checkpoint name to the absolute tick value at which it was recorded.
            /// </summary>
            readonly Dictionary<string, long> checkPoints = new Dictionary<string, long>();

            /// <summary>
            /// Serializes checkpoint changes, since several threads can reach the same session
            /// while holding only the shared read lock.
            /// </summary>
            readonly object sessionLock = new object();

            #endregion

            #region Constructors

            public TimeTrackSession(string name)
            {
                Name = name;
            }

            #endregion

            #region Methods

            public long AddCheckpoint(string name)
            {
                lock (sessionLock)
                {
                    var actualName = name;
                    // A repeated name gets a counter suffix until it is unused, so "Load" three
                    // times becomes Load, Load1 and Load2.
                    var cnt = 0;
                    while (checkPoints.ContainsKey(actualName)) actualName = name + ++cnt;
                    var ticks = DateTime.Now.Ticks;
                    checkPoints.Add(actualName, ticks);
                    // Ticks are 100 ns each, so dividing by 10000 gives whole milliseconds;
                    // 25,000,000 ticks after start returns 2500.
                    return (ticks - Started) / 10000;
                }
            }

            public override string ToString()
            {
                var sb = new StringBuilder();

                sb.AppendLine($"Session report for \"{Name}\":");

                List<KeyValuePair<string, long>> ordered;
                // Copies the checkpoints sorted by time under the session lock, so formatting
                // works on a snapshot.
                lock (sessionLock) ordered = checkPoints.OrderBy(kvp => kvp.Value).ToList();

                if (ordered.Any())
                {
                    // Pads the time column to the digit count of the largest raw tick offset.
                    var columnWidth = ordered.Max(kvp => kvp.Value - Started).ToString().Length;

                    ordered.ForEach(kvp => sb.AppendFormat("{0, " + columnWidth + "}ms | {1}\r\n", (kvp.Value - Started) / 10000, kvp.Key));

                    // The finish line, marked with *, appears only after CloseSession has set
                    // Finished.
                    if (Finished > 0) sb.AppendFormat("{0, " + columnWidth + "}ms | *\r\n", (Finished - Started) / 10000);
                }

                sb.AppendLine("--- End of Report ---\r\n");

                return sb.ToString();
            }

            #endregion
        }

        #endregion

        #region Methods

        public static void StartSession(string sessionName)
        {
            locker.EnterWriteLock();

            try
            {
                // A repeated start for an existing name is ignored and keeps the original start
                // time.
                if (!sessions.ContainsKey(sessionName)) sessions.Add(sessionName, new TimeTrackSession(sessionName));
            }
            finally
            {
                locker.ExitWriteLock();
            }
        }

        public static string CloseSession(string sessionName)
        {
            locker.EnterWriteLock();

            try
            {
                if (sessions.ContainsKey(sessionName))
                {
                    var session = sessions[sessionName];

                    // Stamping Finished before rendering makes the report end with the *
                    // total-duration line.
                    session.Finished = DateTime.Now.Ticks;

                    // Removed under the write lock, so no checkpoint can be added between the
                    // finish stamp and removal.
                    sessions.Remove(sessionName);

                    return session.ToString();
                }
                else
                    return $"Session report for \"{sessionName}\": Session does not exist.";
            }
            finally
            {
                locker.ExitWriteLock();
            }
        }

        public static long SetCheckpoint(string sessionName, string checkpointName)
        {
            locker.EnterReadLock();

            try
            {
                // Stays -1 when the session does not exist, which callers can test for.
                var elapsedMillis = -1L;

                if (sessions.ContainsKey(sessionName)) elapsedMillis = sessions[sessionName].AddCheckpoint(checkpointName);

                return elapsedMillis;
            }
            finally
            {
                locker.ExitReadLock();
            }
        }

        public static string SessionReport(string sessionName)
        {
            locker.EnterReadLock();

            try
            {
                // The report is built while the read lock is held, so the session cannot be
                // removed mid-report.
                if (sessions.ContainsKey(sessionName)) return sessions[sessionName].ToString();

                return $"Session report for \"{sessionName}\": Session does not exist.";
            }
            finally
            {
                locker.ExitReadLock();
            }
        }

        #endregion
    }
}
