using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Logging
{
    /// <summary>
    /// Appender that logs asynchronously in a separate thread. If the maximum queue length is reached, the log level of
    /// the appender is raised according to the config. The log events are handed off to another appender (the
    /// destination appender). The synchronous mode waits for the queue to become empty before returning to
    /// the caller.
    /// </summary>
    public class AsyncAppender : AppenderBase, IDisposable
    {
        #region Private fields

        // The destination appender.
        private readonly IAppender destination;

        // The logging queue.
        private readonly WorkerQueue<LoggingEvent> workerQueue;

        // Count of logging events (current and enqueued).
        private readonly SemaphoreSlim semaphore;

        // List of lower bound queue length limits (for level switching).
        private readonly List<int> lowerBoundQueueLengthLimits = new List<int>();

        // List of upper bound queue length limits (for level switching).
        private readonly List<int> upperBoundQueueLengthLimits = new List<int>();

        // Last remembered logging event (used in synchronous mode).
        private LoggingEvent synchronousLoggingEvent;

        // State event used in synchronous mode (wait in AppendFilteredEvent, set in HandleLoggingEvent).
        private readonly ManualResetEventSlim queueEmptyEvent = new ManualResetEventSlim(true);

        // Current log level (determined by queue size).
        private Level internalLevel;

        // Lock to make sure we don't dispose the semaphore, when it is still acquired by other calls.
        private readonly object queueEmptyLock = new object();

        // Lock to make sure we don't dispose the destination appender, when it is used in other calls.
        private readonly object disposeLock = new object();

        private bool disposedValue;

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="AsyncAppender" /> class.
        /// The resulting instance is configured with a default asynchronous appender configuration.
        /// </summary>
        /// <param name="destination">The destination appender.</param>
        public AsyncAppender(IAppender destination)
            : this(destination, new AsyncAppenderConfiguration())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="AsyncAppender" /> class.
        /// The resulting instance is configured with the given asynchronous appender configuration.
        /// </summary>
        /// <exception cref="ArgumentException">If AsyncAppenderConfig is invalid.</exception>
        /// <param name="destination">The destination appender.</param>
        /// <param name="config">The asynchronous appender configuration.</param>
        public AsyncAppender(IAppender destination, AsyncAppenderConfiguration config)
        {
            if (!config.IsValid())
            {
                throw new ArgumentException("AsyncAppenderConfig is invalid.");
            }

            Validate.IsNotNull(nameof(destination), destination);
            this.destination = destination;

            // The semaphore starts with MaxQueueLength free slots, so at most that many events can
            // be queued and not yet written. The next caller blocks in AppendInternal.
            int semaphoreMaxCount = config.MaxQueueLength;
            // Fatal gets no limits because it is the fallback level when no limit matches. List
            // index i is later cast back to (Level)i, so the entries must stay in enum order
            // starting at Debug.
            for (Level l = Level.Debug; l < Level.Fatal; l++)
            {
                lowerBoundQueueLengthLimits.Add(config.LowerBoundQueueLengthLimits[l]);
                upperBoundQueueLengthLimits.Add(config.UpperBoundQueueLengthLimits[l]);
            }

            workerQueue = new WorkerQueue<LoggingEvent>(HandleLoggingEvent);
            semaphore = new SemaphoreSlim(semaphoreMaxCount, semaphoreMaxCount);
        }

        #endregion

        #region Properties

        /// <summary>Gets a value indicating whether this logger can snapshot; always `false`.</summary>
        public override bool CanSnapshot => false;

        /// <summary>The length of the logging queue.</summary>
        public int QueueLength => workerQueue.Length;

        /// <summary>If true, the method AppendFilteredEvent waits until the endpoint is invoked for the
        /// log event currently on the top of the queue. Please note that it is not guaranteed that the
        /// AppendFilteredEvent call handling the event (the one which invoked AppendFilteredEvent) is the
        /// one which will now be invoked (e.g. if there are concurrent calls of AppendFilteredEvent).</summary>
        public bool Synchronous { get; set; }

        #endregion

        #region Public methods

        /// <summary>Appends the given logging event to this appender instance.</summary>
        /// <param name="loggingEvent">The appending logging event.</param>
        protected override void AppendFilteredEvent(LoggingEvent loggingEvent)
        {
            // The level-change notice is queued before the caller's event and skips the level
            // check. It is written even when its Warn level is below the new internal level.
            LoggingEvent switchLoggingEvent = ChangeInternalLevelIfNecessary();
            if (switchLoggingEvent != null)
            {
                AppendInternal(switchLoggingEvent);
            }

            // Events below the internal level are dropped without any notice.
            if (loggingEvent.Level >= internalLevel)
            {
                AppendInternal(loggingEvent);
            }
        }

        /// <summary>Flush simply waits for the queue to become empty.</summary>
        public void Flush()
        {
            // The event starts signaled, so Flush returns at once when nothing was ever queued.
            queueEmptyEvent.Wait();
        }

        #endregion

        #region Private methods

        // Appends the given logging event to this or the destination appender (depending on its level).
        private void AppendInternal(LoggingEvent loggingEvent)
        {
            // Blocks while MaxQueueLength events are pending. The slot is freed only after the
            // destination has written an event.
            semaphore.Wait();

            // The event is reset before Enqueue and under the lock the handler checks. This way
            // the handler cannot signal for an older event once this one is the last queued.
            lock (queueEmptyLock)
            {
                synchronousLoggingEvent = loggingEvent;
                queueEmptyEvent.Reset();
            }

            workerQueue.Enqueue(loggingEvent);

            if (Synchronous)
            {
                // Waits until the last queued event has been written. With concurrent callers,
                // that may be another caller's event.
                queueEmptyEvent.Wait();
            }
        }

        // Handles the given logging event.
        private void HandleLoggingEvent(object sender, ItemEventArgs<LoggingEvent> e)
        {
            // Holding disposeLock while writing makes Dispose wait for an append in progress.
            // Events handled after disposal are skipped.
            lock(disposeLock)
            {
                if (disposedValue)
                {
                    return;
                }

                try
                {
                    destination.Append(e.Item);
                }
                catch (Exception)
                {
                    // A failing destination must not end the worker thread; this event is lost.
                }
                finally
                {
                    semaphore.Release();

                    lock (queueEmptyLock)
                    {
                        // This is a reference comparison. The event is signaled only when the most
                        // recently queued event has been written, which means the queue has drained.
                        if (e.Item == synchronousLoggingEvent)
                        {
                            queueEmptyEvent.Set();
                        }
                    }
                }
            }
        }

        // Changes the internal logger level depending on the fill level of the queue.
        private LoggingEvent ChangeInternalLevelIfNecessary([CallerMemberName] string sourceMemberName = "",
                                                            [CallerFilePath] string sourceFilePath = "",
                                                            [CallerLineNumber] int sourceLineNumber = 0)
        {
            // No arguments are passed, so the caller attributes record AppendFilteredEvent in this
            // file rather than the original log call.
            int queueLength = workerQueue.Length;

            Level raisedLevel = Level.Fatal;

            // Scanning downward leaves the lowest level whose upper limit exceeds the queue
            // length, or Fatal if none does. For example, upper limits 10, 20, 30, 40 and a length
            // of 25 give index 2.
            for (int i = upperBoundQueueLengthLimits.Count - 1; i >= 0; i--)
            {
                if (upperBoundQueueLengthLimits[i] > queueLength)
                {
                    raisedLevel = (Level)i;
                }
            }

            Level loweredLevel = Level.Fatal;

            // The same scan runs on the lower limits, using >=. Raising uses the upper limits and
            // lowering uses the lower ones, so when the lower limits lie below the upper ones the
            // level does not toggle around a single length.
            for (int i = lowerBoundQueueLengthLimits.Count - 1; i >= 0; i--)
            {
                if (lowerBoundQueueLengthLimits[i] >= queueLength)
                {
                    loweredLevel = (Level)i;
                }
            }

            LoggingEvent logEvent = null;
            // Raising is checked first, so each call makes at most one change and produces at most
            // one notice.
            if (raisedLevel > internalLevel)
            {
                string msg = $"Internal logging level in AsyncAppender increased from {internalLevel} to {raisedLevel}.";
                logEvent = new LoggingEvent(Level.Warn, msg, sourceMemberName, sourceFilePath, sourceLineNumber);
                internalLevel = raisedLevel;
            }
            else if (loweredLevel < internalLevel)
            {
                string msg = $"Internal logging level in AsyncAppender reduced from {internalLevel} to {loweredLevel}.";
                logEvent = new LoggingEvent(Level.Warn, msg, sourceMemberName, sourceFilePath, sourceLineNumber);
                internalLevel = loweredLevel;
            }

            return logEvent;
        }

        #endregion

        #region IDisposable Support

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Taking disposeLock lets a write in progress finish before the queue, semaphore
                // and event are disposed. The destination appender is not disposed here.
                lock (disposeLock)
                {
                    if (disposing)
                    {
                        workerQueue.Dispose();
                        semaphore.Dispose();
                        queueEmptyEvent.Dispose();
                    }

                    disposedValue = true;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        
        #endregion
    }
}
