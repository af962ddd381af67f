/*
 * Caches one result of type T per search string and lets callers wait for a search that is still
 * running. A producer marks a string with AddPendingNew; AddCache later stores the result and
 * clears the mark, or RemovePending clears it without a result. GetCached polls every 100 ms while
 * the mark is set, then reads the dictionary. Two reader-writer locks guard the dictionary and the
 * pending list separately, and AddCache takes the cache lock before the pending lock. After
 * Dispose, the other methods return early without touching the locks.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Velrovo.UniConnect.SearchEngine
{
    internal class SearchCache<T> : IDisposable
    {
        private bool disposedValue;

        private readonly Dictionary<string, T> cache = new Dictionary<string, T>();
        private readonly List<string> pending = new List<string>();
        private readonly ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();
        private readonly ReaderWriterLockSlim pendingLock = new ReaderWriterLockSlim();

        internal T GetCached(string searchString)
        {
            // The loop ends only when AddCache or RemovePending clears the mark, or after Dispose,
            // because IsPending returns false once disposed.
            while (IsPending(searchString))
            {
                Thread.Sleep(100);
            }

            if (disposedValue)
            {
                return default;
            }

            cacheLock.EnterReadLock();
            try
            {
                // A string that was never cached yields default(T), for example null when T is a
                // reference type.
                return cache.ContainsKey(searchString) ? cache[searchString] : default;
            }
            finally
            {
                cacheLock.ExitReadLock();
            }
        }

        internal void AddCache(string searchString, T result)
        {
            if (disposedValue)
            {
                return;
            }

            cacheLock.EnterWriteLock();
            try
            {
                // The indexer overwrites an earlier result for the same string instead of throwing
                // on a duplicate key.
                cache[searchString] = result;

                // The upgradeable read keeps the Contains check and the removal atomic, and it
                // admits only one upgradeable holder at a time.
                pendingLock.EnterUpgradeableReadLock();
                try
                {
                    // A result added without a prior AddPendingNew is still stored; there is
                    // simply no mark to clear.
                    if (pending.Contains(searchString))
                    {
                        pendingLock.EnterWriteLock();
                        try
                        {
                            pending.Remove(searchString);
                        }
                        finally
                        {
                            pendingLock.ExitWriteLock();
                        }
                    }
                }
                finally
                {
                    pendingLock.ExitUpgradeableReadLock();
                }
            }
            finally
            {
                cacheLock.ExitWriteLock();
            }
        }

        private bool IsPending(string searchstring)
        {
            if (disposedValue)
            {
                return false;
            }

            pendingLock.EnterReadLock();
            try
            {
                return pending.Contains(searchstring);
            }
            finally
            {
                pendingLock.ExitReadLock();
            }
        }

        internal void AddPendingNew(string searchString)
        {
            if (disposedValue)
            {
                return;
            }

            pendingLock.EnterUpgradeableReadLock();
            try
            {
                // Adding a string that is already pending does nothing, so the list holds each
                // string at most once.
                if (!pending.Contains(searchString))
                {
                    pendingLock.EnterWriteLock();
                    try
                    {
                        pending.Add(searchString);
                    }
                    finally
                    {
                        pendingLock.ExitWriteLock();
                    }
                }
            }
            finally
            {
                pendingLock.ExitUpgradeableReadLock();
            }
        }

        internal void RemovePending(string searchString)
        {
            if (disposedValue)
            {
                return;
            }

            pendingLock.EnterUpgradeableReadLock();
            try
            {
                if (pending.Contains(searchString))
                {
                    pendingLock.EnterWriteLock();
                    try
                    {
                        pending.Remove(searchString);
                    }
                    finally
                    {
                        pendingLock.ExitWriteLock();
                    }
                }
            }
            finally
            {
                pendingLock.ExitUpgradeableReadLock();
            }
        }


        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // The flag is set before the locks are disposed so that later calls skip them.
                disposedValue = true;

                if (disposing)
                {
                    cacheLock.Dispose();
                    pendingLock.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
