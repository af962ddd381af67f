using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;


namespace Velrovo.Platform.Toolbox
{
    /// <summary>
    /// Used to schedule events, by running simple threads. Any non-null object can serve as an identification key.
    /// </summary>
    public delegate void DelayedCallback(object state, int elapsedMillis);


    /// <summary>
    /// Used to schedule events, by running simple threads.
    /// </summary>
    public static class Delayed
    {
        /// <summary>
        /// Class represents one Delayed Thread Job.
        /// </summary>
        private class DelayedThread : IDisposable
        {
            private readonly Thread thread;

            private bool interrupted;
            private bool started;
            private bool killed;
            private long startedTicks;
            private bool disposed;

            private readonly object countLocker = new object();
            private long updates;
            private readonly AutoResetEvent waiter = new AutoResetEvent(initialState: false);
            private readonly ManualResetEvent threadPause = new ManualResetEvent(initialState: true);

            /// <summary>
            /// THREAD_LOOP_INFINITE (-1) is never counted down, so the job repeats until it is
            /// killed.
            /// </summary>
            private bool runInfinite { get { return RemainingRuns == THREAD_LOOP_INFINITE; } }
            private bool quitNow { get { return RemainingRuns == 0; } }
            public DelayedCallback Callback { get; set; }
            public object Key { get; private set; }
            public int IntervalMillis { get; private set; }
            public int Repeats { get; private set; }
            public int RemainingRuns { get; private set; }
            public bool Executing { get; private set; }
            public bool Sleeping { get; private set; }
            public object State { get; private set; }

            public int RemainingMillis
            {
                get
                {
                    int millisRemaining = 0;
                    // The value is measured from the start of the current sleep cycle; when not
                    // started, or while the callback runs, it is 0.
                    if (started && !Executing)
                    {
                        // started but at least one sleep cycle interrupted
                        var elapsedMillis = (int)((DateTime.Now.Ticks - startedTicks) / TimeSpan.TicksPerMillisecond);
                        millisRemaining = IntervalMillis - elapsedMillis;
                        if (millisRemaining < 0)
                            millisRemaining = 0;
                    }
                    return millisRemaining;
                }
            }

            public DelayedThread(object key, int millis, DelayedCallback callback, object state, int repeats = 1)
            {
                Key = key;
                IntervalMillis = millis;
                Repeats = repeats;
                Callback = callback;
                this.thread = CreateThread();
                RemainingRuns = repeats;
                State = state;
            }

            public void Dispose()
            {
                Dispose(disposing: true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (!disposed)
                {
                    if (disposing)
                    {
                        if (!killed)
                            KillThread(false);
                        waiter.Dispose();
                        // Setting RemainingRuns to 0 and releasing the pause lets the worker loop
                        // see quitNow and leave instead of staying blocked.
                        RemainingRuns = 0;
                        threadPause.Set();
                        Thread.Sleep(2);
                        threadPause.Dispose();
                    }                    
                }
                disposed = true;
            }


            private Thread CreateThread()
            {
                // Each cycle sleeps for the interval, waits while an Update is in progress, then
                // runs the callback unless the sleep was cut short by waiter.
                return new Thread(() =>
                {
                  do
                  {
                    while (!quitNow)
                    {
                        var beforeRunCount = -1L;
                        var beforeUpdates = -1L;
                        try
                        {
                            startedTicks = DateTime.Now.Ticks;
                            
                            if (IntervalMillis > 0)
                            {
                                   Sleeping = true;
                                   // WaitOne returns true when Update or KillThread signalled.
                                   // That run is skipped and the loop starts a new full sleep.
                                   interrupted = waiter.WaitOne(IntervalMillis);
                                   // The thread blocks here while Update holds the pause, so it
                                   // does not act on half-changed settings.
                                   threadPause.WaitOne();
                                   Sleeping = false;
                            }
                            
                            if (!quitNow && !interrupted)
                            {
                                Executing = true;

                                // remember count known before this run (important to know when finished)
                                lock (countLocker)
                                {
                                    beforeRunCount = RemainingRuns;
                                    beforeUpdates = updates;
                                }

                                // invoke the callback method (this will inform the action code with how much delay the run actually was interrupted
                                Callback(State, (IntervalMillis > 0 ? (int)((DateTime.Now.Ticks - startedTicks) / TimeSpan.TicksPerMillisecond) : 0));
                            }
                        }
                        catch
                        {
                            // eat up the exception
                        }
                        finally
                        {
                            lock (countLocker)
                            {
                                // count down (but only a single time, and not when an Update re-armed the job during the run)
                                if (!interrupted && !runInfinite && beforeRunCount == RemainingRuns && beforeUpdates == updates)
                                    RemainingRuns--;

                                interrupted = false;
                            }
                        }
                            
                        Executing = false;
                    }

                    // all deallocation here; Remove keeps the job when an Update re-armed it, and the loop runs again
                    Delayed.Remove(Key, this);
                  } while (!disposed);
                })
                {
                    // The key's ToString appears in the thread name, which helps when debugging.
                    Name = $"Delayed{Key}",
                    IsBackground = true
                };
            }

            public void Run()
            {
                if (!started)
                {
                    thread.Start();
                    started = true;
                }
            }

            public void Update(int newMillis, int newRepeats, bool isSoonest, DelayedCallback newCallback = null)
            {
                // Pausing first keeps the worker from waking during the change and running with
                // half-updated settings.
                if (started)
                {
                    threadPause.Reset();
                }
                
                var oldMillis = IntervalMillis;        // need to know the millis before updating 
                
                lock (countLocker)
                {
                    IntervalMillis = newMillis;
                    RemainingRuns = newRepeats;
                    updates++;
                    // A null newCallback keeps the current callback.
                    Callback = newCallback ?? Callback;
                }

                if (!started)
                    return;

                if (Sleeping)
                {
                    // For RunSoonest an update always restarts the sleep with the new interval.
                    if (isSoonest)
                    {
                        // the sooner (running) thread will wake up in the first place
                        waiter.Set();
                    }
                    else
                    {
                        // the later (running) thread will wake up only if the interval has changed
                        if (oldMillis != IntervalMillis)
                            waiter.Set();
                    }
                }
                
                threadPause.Set();
            }

            public void KillThread(bool dispose = false)
            {
                if (killed)
                    return;
                
                killed = true;
                if (started)
                {
                    // Once started, setting RemainingRuns to 0 ends the loop; waiter.Set cuts
                    // short any sleep in progress.
                    RemainingRuns = 0;
                    waiter.Set();   // wake up the thread if sleeping
                }

                if (dispose)
                    Dispose();
            }
        }


        public const int THREAD_LOOP_INFINITE = -1;

        private static ReaderWriterLockSlim locker = new ReaderWriterLockSlim();
        /// <summary>
        /// Keys are compared with the key object's Equals and GetHashCode. A null key throws when
        /// the dictionary is accessed.
        /// </summary>
        private static Dictionary<object, DelayedThread> delayedThreads = new Dictionary<object, DelayedThread>();


        public static bool IsExecuting(object key)
        {
            locker.EnterReadLock();
            try
            {
                if (delayedThreads.ContainsKey(key))
                    return delayedThreads[key].Executing;
            }
            finally
            {
                locker.ExitReadLock();
            }

            return false;
        }


        public static int GetIntervalMillis(object key)
        {
            locker.EnterReadLock();
            try
            {
                if (delayedThreads.ContainsKey(key))
                    return delayedThreads[key].IntervalMillis;
            }
            finally
            {
                locker.ExitReadLock();
            }

            return 0;
        }


        public static int GetRemainingMillis(object key)
        {
            locker.EnterReadLock();
            try
            {
                if (delayedThreads.ContainsKey(key))
                    return delayedThreads[key].RemainingMillis;
            }
            finally
            {
                locker.ExitReadLock();
            }

            // -1 means no job exists for this key, while 0 means a job is about to run.
            return -1;
        }

        public static int GetRemainingRuns(object key)
        {
            locker.EnterReadLock();
            try
            {
                if (delayedThreads.ContainsKey(key))
                    return delayedThreads[key].RemainingRuns;
            }
            finally
            {
                locker.ExitReadLock();
            }

            return 0;
        }


        public static bool Exists(object key)
        {
            locker.EnterReadLock();
            try
            {
                return delayedThreads.ContainsKey(key);
            }
            finally
            {
                locker.ExitReadLock();
            }
        }


        private static void Remove(object key, DelayedThread expectedThread)  // protect against accidentially deleting a next generation thread with the same key
        {
            locker.EnterWriteLock();
            try
            {
                if (delayedThreads.ContainsKey(key) && delayedThreads[key] == expectedThread && expectedThread.RemainingRuns == 0)
                {
                    delayedThreads[key].Dispose();
                    delayedThreads.Remove(key);
                }
            }
            finally
            {
                locker.ExitWriteLock();
            }
        }


        public static void Kill(object key)
        {
            locker.EnterUpgradeableReadLock();
            try
            {
                if (delayedThreads.ContainsKey(key))
                {
                    // The upgradeable lock lets only one caller move up to a write lock. The key
                    // is checked again after the upgrade.
                    locker.EnterWriteLock();
                    try
                    {
                        if (delayedThreads.ContainsKey(key))
                        {
                            // The entry is removed here at once. The worker's own Remove call
                            // later finds it gone and does nothing.
                            delayedThreads[key].KillThread(dispose: true);
                            delayedThreads.Remove(key);
                        }
                    }
                    finally
                    {
                        locker.ExitWriteLock();
                    }
                }
            }
            finally
            {
                locker.ExitUpgradeableReadLock();
            }
        }


        public static void KillAll()
        {
            var keysToKill = new List<object>();
            locker.EnterReadLock();
            try
            {
                // The keys are copied under the read lock because Kill takes the write lock, and
                // the lock does not allow upgrading from a read lock.
                keysToKill.AddRange(delayedThreads.Keys);
            }
            finally
            {
                locker.ExitReadLock();
            }

            foreach (var key in keysToKill)
                Kill(key);
        }

		/// <summary>
		/// Manage the execution of a method that returns a result in a new thread for running it in parallel.
		/// </summary>
		/// <param name="methodToRun">Method to be run</param>
		/// <param name="param">Parameter for method to be run</param>
		/// <param name="finishedCallback">Method to be invoked after the thread has finished</param>
		public static void RunParallel<TParam, TResult>(Func<TParam, TResult> methodToRun, TParam param, Action<TResult> finishedCallback = null, [CallerMemberName] string caller = "")
		{
			// Exceptions from methodToRun are not caught and will end the process.
			// finishedCallback runs on the worker thread.
			new Thread(() =>
			{
				var result = methodToRun(param);
				finishedCallback?.Invoke(result);
			})
			{ Name = "DelayedParallelFunc_" + caller }.Start();
		}

		/// <summary>
		/// Manage the execution of an action in a new thread for running it in parallel.
		/// </summary>
		/// <param name="methodToRun">Action to be run</param>
		/// <param name="param">Parameter for method to be run</param>
		/// <param name="finishedCallback">Method to be invoked after the thread has finished</param>
		public static void RunParallel<T>(Action<T> methodToRun, T param, Action finishedCallback = null, [CallerMemberName] string caller = "")
		{
			new Thread(() =>
			{
				methodToRun(param);
				finishedCallback?.Invoke();
			})
			{ Name = "DelayedParallelAction_" + caller }.Start();
		}

		/// <summary>
		/// Manage the execution of a simple action in a new thread for running it in parallel.
		/// </summary>
		/// <param name="methodToRun">Action to be run</param>
		/// <param name="finishedCallback">Method to be invoked after the thread has finished</param>
		public static void RunParallel(Action methodToRun, Action finishedCallback = null, [CallerMemberName] string caller = "") 
		{
			new Thread(() =>
			{
				methodToRun();
				finishedCallback?.Invoke();
			})
			{ Name = "DelayedParallelSimple_" +  caller }.Start();
		}


		/// <summary>
		/// Runs the specified callback method after an interval (in milliseconds) for a certain number of runs.
		/// <para>
		/// If a thread with the same key is running, the updated one will extend the waiting period, to meet the specified interval interval.
		/// </para>
		/// </summary>
		/// <param name="key">Any key object that uniquely identifies the thread.</param>
		/// <param name="intervalMillis">The interval in milliseconds that have to pass after the latest call performed by a caller.</param>
		/// <param name="callback">The callback method performed after the interval has passed.</param>
		/// <param name="state">Any state object that may support client methods with information. It will be passed into callback method.</param>
		/// <param name="repeats">The number of runs on to this point in time. If repeats is Delayed.THREAD_LOOP_INFINITE, the process will run until killed.</param>
		/// <returns>True if the provided key replaced an existing one.</returns>
		/// <exception cref="ArgumentNullException">If callback means is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">If the interval in milliseconds <= 0 or repeats == 0.</exception>
		public static bool RunSoonest(object key, int intervalMillis, DelayedCallback callback, object state = null, int repeats = 1)
		{
			Validate.IsNotNull("callback", callback, "RunSoonest");
			Validate.IsGreaterThanZero("intervalMillis", intervalMillis, "RunSoonest");
			// Negative repeats other than -1 pass this check.
			Validate.IsFalse("repeats", repeats == 0, "RunSoonest");

			locker.EnterWriteLock();
			try
			{
				// An existing job keeps its original state object; only the interval, repeats and
				// callback are changed.
				bool replaced = delayedThreads.ContainsKey(key);
				DelayedThread updatedThread = replaced ? delayedThreads[key] : new DelayedThread(key, intervalMillis, callback, state, repeats);
				if (!replaced) // will be updated inside the thread instance
					delayedThreads.Add(key, updatedThread);	

				// Update also resets RemainingRuns, so calling again with the same key restarts
				// the repeat count.
				updatedThread.Update(intervalMillis, repeats, isSoonest: true, newCallback: callback);
				// Run starts the thread only the first time and does nothing on later calls.
				updatedThread.Run();

				return replaced;
			}
			finally
			{
				locker.ExitWriteLock();
			}
		}


		/// <summary>
		/// Runs the specified callback method after an interval (in milliseconds) for a certain number of runs.
		/// <para>
		/// If a thread with the same key is running, the updated one keeps its current sleep phase unless the interval changed; then it is scheduled based on the last incoming call.
		/// </para>
		/// </summary>
		/// <param name="key">Any key object that uniquely identifies the thread.</param>
		/// <param name="intervalMillis">The interval in milliseconds that have to pass after the latest call performed by a caller.</param>
		/// <param name="callback">The callback method performed after the interval has passed.</param>
		/// <param name="state">Any state object that may support client methods with information. It will be passed into callback method.</param>
		/// <param name="repeats">The number of runs on to this point in time. If repeats is Delayed.THREAD_LOOP_INFINITE, the process will run until killed.</param>
		/// <returns>True if the provided key replaced an existing one.</returns>
		/// <exception cref="ArgumentNullException">If callback means is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">If the interval in milliseconds <= 0 or repeats == 0.</exception>
		public static bool RunLatest(object key, int intervalMillis, DelayedCallback callback, object state = null, int repeats = 1)
		{
			Validate.IsNotNull("callback", callback, "RunLatest");
			Validate.IsGreaterThanZero("intervalMillis", intervalMillis, "RunLatest");
			Validate.IsFalse("repeats", repeats == 0, "RunLatest");

			locker.EnterWriteLock();
			try
			{
				bool replaced = delayedThreads.ContainsKey(key);
				DelayedThread updatedThread = replaced ? delayedThreads[key] : new DelayedThread(key, intervalMillis, callback, state, repeats);
				if (!replaced) // will be updated inside the thread instance
					delayedThreads.Add(key, updatedThread);	

				// isSoonest false keeps the current sleep unless the interval changed.
				updatedThread.Update(intervalMillis, repeats, isSoonest: false, newCallback: callback);
				updatedThread.Run();

				return replaced;
			}
			finally
			{
				locker.ExitWriteLock();
			}
		}
	}
}
