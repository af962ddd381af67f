/*
 * Runs a caller-supplied update action on a background thread at most once per calendar day. The
 * thread sleeps on an auto-reset event for up to ten minutes, or until a caller signals it. It
 * then checks under a shared lock whether to stop, skip, or run the action. BeginUpdate starts the
 * thread, SuspendNextUpdateCall makes the next due run be skipped, and StopUpdates or Dispose ends
 * the thread and joins it.
 */
using System;
using System.Threading;
using Velrovo.Platform.Logging;
using Log = Velrovo.Platform.Logging.Log;

namespace Velrovo.IXNERO.ChatBase.UI
{
    public class PeriodicWindowUpdater : IDisposable
    {
        private readonly object _lock = new();

        private readonly Action _onUpdate;
        private readonly AutoResetEvent _refreshSleeper = new(false);

        private bool _isRefreshThreadRunning;
        private bool _suspendNextCall;
        private Thread _updateThread;

        public PeriodicWindowUpdater(Action onUpdate)
        {
            _onUpdate = onUpdate ?? throw new ArgumentNullException(nameof(onUpdate));
        }

        public void Dispose()
        {
            StopUpdates();
            _refreshSleeper.Dispose();
        }

        public void BeginUpdate()
        {
            lock (_lock)
            {
                if (_isRefreshThreadRunning)
                {
                    return;
                }

                // The flag is set inside the lock so concurrent calls start only one thread. After
                // StopUpdates it is false again, so a new thread can be started.
                _isRefreshThreadRunning = true;

                _updateThread = new Thread(UpdateThread) { IsBackground = true, Name = "PeriodicWindowUpdater" };
                _updateThread.Start();
            }
        }

        public void AllowWaitingThreadToProceed()
        {
            _refreshSleeper.Set();
        }

        public void SuspendNextUpdateCall()
        {
            lock (_lock)
            {
                _suspendNextCall = true;
            }
        }

        public void StopUpdates()
        {
            lock (_lock)
            {
                _isRefreshThreadRunning = false;
            }

            // Wakes the sleeping thread so it sees the cleared flag at once instead of after up to
            // ten minutes; Join then waits for the thread to exit.
            _refreshSleeper.Set();
            _updateThread?.Join();
        }

        private void UpdateThread()
        {
            DateTime lastUpdate = DateTime.MinValue;
            while (true)
            {
                lock (_lock)
                {
                    if (_isRefreshThreadRunning == false)
                        break;
                }

                try
                {
                    _refreshSleeper.WaitOne((int)TimeSpan.FromMinutes(10).TotalMilliseconds);
                }
                catch (ObjectDisposedException)
                {
                    break;
                }

                lock (_lock)
                {
                    if (_isRefreshThreadRunning == false)
                    {
                        break;
                    }
                    else if (DateTime.Now.Date != lastUpdate.Date && _suspendNextCall)
                    {
                        _suspendNextCall = false;
                    }
                    else if (DateTime.Now.Date != lastUpdate.Date)
                    {
                        lastUpdate = DateTime.Now;
                        try
                        {
                            _onUpdate();
                        }
                        catch (Exception e)
                        {
                            Log.Debug($"Update action threw an exception: {e}");
                        }
                    }
                }
            }
        }
    }
}
