/*
 * Gives derived API classes a one-time dispose: Dispose marks the instance disposed under a shared
 * lock and runs the subclass's DoDispose only on the first call. CheckDisposed and IsDisposed let
 * members refuse work afterward.
 */
using System;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.Crown
{
    public abstract class ApiDisposable : IDisposable
    {
        /// <summary>
        /// Guards disposedValue; it is protected, so subclasses can lock on the same monitor.
        /// </summary>
        protected readonly object locker = new object();

        private bool disposedValue;

        protected abstract void DoDispose();

        protected void CheckDisposed()
        {
            lock (locker)
            {
                if (disposedValue)
                {
                    throw new ObjectDisposedException("Access to disposed " + GetType().Name + " caught.");
                }
            }
        }

        protected bool IsDisposed
        {
            get
            {
                lock (locker)
                {
                    return disposedValue;
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            lock (locker)
            {
                if (!disposedValue)
                {
                    // The flag is set before DoDispose runs, so a reentrant or throwing DoDispose
                    // is never run a second time; DoDispose executes while locker is held.
                    disposedValue = true;
                    if (disposing)
                    {
                        DoDispose();
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
