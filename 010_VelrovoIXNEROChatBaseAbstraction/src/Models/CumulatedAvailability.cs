/*
 * Merges per-resource availability states into a single overall value. AddState updates the
 * resource map under a write lock and clears the phone flag whenever the number of non-offline
 * resources stays the same. GetAvailability then picks one result by a fixed priority, using
 * helpers that each take a read lock. Dispose releases the lock, and any locking call made
 * afterwards throws ObjectDisposedException.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Models
{
    public class CumulatedAvailability : IDisposable
    {
        /// <summary>
        /// This lock is created with the default no-recursion policy. No method here may therefore
        /// be called while the same thread already holds the lock, or ReaderWriterLockSlim throws.
        /// </summary>
        readonly ReaderWriterLockSlim _stateLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Maps each resource name to its latest status. A null name shares one entry with the
        /// empty name.
        /// </summary>
        readonly Dictionary<string, IStatus> _states = new Dictionary<string, IStatus>();
        private bool _isDisposed;

        /// <summary>
        /// Whether no state information is available yet.
        /// </summary>
        bool _stateUnknown = true;

        /// <summary>
        /// Gets/sets whether we are on the phone.
        /// </summary>
        public bool IsOnThePhone { get; set; }

        public void AddState(string resource, IStatus state)
        {
            _stateLock.EnterWriteLock();
            try
            {
                if (resource == null)
                {
                    resource = string.Empty;
                }

                if (state != null)
                {
                    // Counts how the number of non-offline resources moves. Online to Offline
                    // gives -1, Offline to Away gives +1, an unseen Online resource gives +1, and
                    // Online to Away gives 0.
                    int stateChange = 0;
                    if (_states.ContainsKey(resource))
                    {
                        if (_states[resource].Availability != Available.Offline
                            && state.Availability == Available.Offline)
                        {
                            stateChange--;
                        }

                        if (_states[resource].Availability == Available.Offline
                            && state.Availability != Available.Offline)
                        {
                            stateChange++;
                        }
                    }
                    else if (state.Availability != Available.Offline)
                    {
                        stateChange++;
                    }

                    // A net of 0 clears the phone flag. This covers a move between two non-offline
                    // states or an Offline report. Coming online or going offline leaves the flag
                    // unchanged.
                    if (stateChange == 0)
                    {
                        IsOnThePhone = false;
                    }

                    // Only a non-null state ends the unknown phase. A null state removes the
                    // resource's entry from the map below.
                    _stateUnknown = false;
                }

                // The map is written only after the count, because the count compares against the
                // previously stored status. A null state drops the entry, but the unknown flag
                // stays false once it has been cleared.
                if (state == null)
                {
                    _states.Remove(resource);
                }
                else
                {
                    _states[resource] = state;
                }
            }
            finally
            {
                _stateLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Priority runs as follows: Unknown until the first non-null state, then Away while on the
        /// phone, then ExtendedAway if any resource has it, then Online if any resource has it, and
        /// otherwise Offline. For example, resources Away and Online give Online, while a single
        /// Away resource gives Offline.
        /// </summary>
        public Available GetAvailability()
        {
            if (_stateUnknown)
            {
                return Available.Unknown;
            }

            if (IsOnThePhone)
            {
                return Available.Away;
            }

            if (IsExtendedAway())
            {
                return Available.ExtendedAway;
            }

            if (IsOnline())
            {
                return Available.Online;
            }

            return Available.Offline;
        }

        bool IsExtendedAway()
        {
            _stateLock.EnterReadLock();
            try
            {
                // The read lock keeps AddState from changing the map while Any enumerates its
                // keys.
                return _states.Keys.Any(x => (_states[x].Availability == Available.ExtendedAway));
            }
            finally
            {
                _stateLock.ExitReadLock();
            }
        }

        bool IsOnline()
        {
            _stateLock.EnterReadLock();
            try
            {
                return _states.Keys.Any(x => (_states[x].Availability == Available.Online));
            }
            finally
            {
                _stateLock.ExitReadLock();
            }
        }

        public bool IsWindowsResourceOnline(string id)
        {
            _stateLock.EnterReadLock();
            try
            {
                // Matches any resource whose lower-cased name contains "win" and whose status is
                // not Offline. If nothing matches, FirstOrDefault returns a default pair with a
                // null Value, so the result is false.
                var resource = _states.FirstOrDefault(x => x.Key.ToLower().Contains("win") && x.Value.Availability != Available.Offline);
                return resource.Value != null;
            }
            finally
            {
                _stateLock.ExitReadLock();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag turns repeated Dispose calls into no-ops, and the lock is disposed only
            // when disposing is true.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            if (disposing)
            {
                _stateLock.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
