/*
 * Merges presence reports from several sources into one cache of state flags and status messages
 * per person, and tells subscribers only what changed. The constructor subscribes PresenceService
 * to each source's PresencesReceived. Each batch is masked to the states that source reports, plus
 * NoNetwork, and merged over the stored flags under one lock. The differences are raised through
 * PresenceChanged and StatusMessageChanged after the lock is released. Monitoring is
 * reference-counted, and sources hear of a removal only when an id's count reaches zero. Readers
 * see NoNetwork and an empty message until a first batch arrives, or after HideAllPresences, until
 * RefreshAllPresences or the next batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;

namespace Velrovo.Net.Services.PresenceService
{
    /// <summary>
    /// Each state is its own bit and states combine with |. InCall and DoNotDisturb are aliases of
    /// OnThePhone and Dnd, so they share those bits.
    /// </summary>
    [Flags]
    public enum PresenceStates
    {
        None = 0,
        Online = 1,
        Away = 2,
        Dnd = 4,
        OnThePhone = 8,
        Ringing = 16,
        Redirected = 32,
        GSM = 64,
        /// <summary>
        /// Always let through the merge mask, whatever a source declares. Also used as the
        /// placeholder for ids that have no data yet and as the value every id shows while hidden.
        /// </summary>
        NoNetwork = 128,
        Active = 256,
        InCall = OnThePhone,
        InMeeting = 1024,
        Focusing = 2048,
        Idle = 4096,
        DoNotDisturb = Dnd
    }

    public interface IPresenceSink
    {
        void SetPresence(PresenceStates presenceStates);
    }

    public interface IPresenceService
    {
        PresenceStates GetPresenceStates(long PersonId);
        string GetStatusMessage(long PersonId);
        void AddIdsForMonitoring(IEnumerable<long> PersonIds);
        void RemoveIdsFromMonitoring(IEnumerable<long> PersonIds);
        bool IsIdMonitored(long PersonId);
        void HideAllPresences();
        void RefreshAllPresences();
        event System.EventHandler<PresenceEventArgs> PresenceChanged;
        event System.EventHandler<StatusMessageEventArgs> StatusMessageChanged;
    }

    /// <summary>
    /// The service calls AddIdForMonitoring with the full list given to AddIdsForMonitoring,
    /// including ids already watched. It calls RemoveIdFromMonitoring only with ids whose watch
    /// count fell to zero, and that list may be empty.
    /// </summary>
    public interface IPresenceSource
    {
        void AddIdForMonitoring(IEnumerable<long> PersonIds);
        void RemoveIdFromMonitoring(IEnumerable<long> PersonIds);
        event System.EventHandler<PresencesReceivedEventArgs> PresencesReceived;
    }

    public class PresenceData
    {
        public PresenceStates PresenceStates { get; set; }
        public string StatusMessage { get; set; }
    }

    public class PresencesReceivedEventArgs : System.EventArgs
    {
        public System.Collections.Generic.IDictionary<long, PresenceData> Presences { get; }

        /// <summary>
        /// The bits this batch is authoritative for. Bits outside the mask keep their earlier
        /// stored value when the batch is merged.
        /// </summary>
        public PresenceStates RelevantStatesMask { get; }
        /// <summary>
        /// When false, the StatusMessage values in Presences are ignored and stored messages are
        /// left alone.
        /// </summary>
        public bool HasStatusMessage { get; }

        public PresencesReceivedEventArgs(System.Collections.Generic.IDictionary<long, PresenceData> presences, PresenceStates relevantStatesMask, bool hasStatusMessage)
        {
            this.Presences = presences;
            this.RelevantStatesMask = relevantStatesMask;
            this.HasStatusMessage = hasStatusMessage;
        }
    }

    public class PresenceEventArgs : System.EventArgs
    {
        public System.Collections.Generic.IDictionary<long, PresenceStates> PresenceStates { get; }

        public PresenceEventArgs(System.Collections.Generic.IDictionary<long, PresenceStates> keyValuePairs)
        {
            this.PresenceStates = keyValuePairs;
        }
    }

    public class StatusMessageEventArgs : System.EventArgs
    {
        public System.Collections.Generic.IDictionary<long, string> StatusMessages { get; }

        public StatusMessageEventArgs(System.Collections.Generic.IDictionary<long, string> keyValuePairs)
        {
            this.StatusMessages = keyValuePairs;
        }
    }

    public class PresenceService : IPresenceService
    {
        /// <summary>
        /// Enumerated again in the constructor, on every add and on every remove, so it must yield
        /// the same sources each time.
        /// </summary>
        private readonly System.Collections.Generic.IEnumerable<IPresenceSource> presenceSources;

        /// <summary>
        /// An entry is created on the first report or on AddIdsForMonitoring, and the shown code
        /// never removes entries.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<long, PresenceStates> presences = new System.Collections.Generic.Dictionary<long, PresenceStates>();
        private readonly System.Collections.Generic.Dictionary<long, string> messages = new System.Collections.Generic.Dictionary<long, string>();
        /// <summary>
        /// Holds the number of outstanding add calls per id. The entry is removed when the count
        /// drops below 1.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<long, int> monitoredIds = new System.Collections.Generic.Dictionary<long, int>();

        private readonly object lockObject = new object();

        /// <summary>
        /// While false, GetPresenceStates and GetStatusMessage ignore stored data. It is false at
        /// start, cleared by HideAllPresences and set by any batch or by RefreshAllPresences.
        /// </summary>
        private bool presencesReceived = false;

        public event EventHandler<PresenceEventArgs> PresenceChanged;
        /// <summary>
        /// Handlers run synchronously on the calling thread, so an exception thrown by a handler
        /// reaches whoever triggered the change.
        /// </summary>
        protected void OnPresenceChanged(PresenceEventArgs e)
        {
            PresenceChanged?.Invoke(this, e);
        }

        public event EventHandler<StatusMessageEventArgs> StatusMessageChanged;
        protected void OnStatusMessageChanged(StatusMessageEventArgs e)
        {
            StatusMessageChanged?.Invoke(this, e);
        }

        public PresenceService(System.Collections.Generic.IEnumerable<IPresenceSource> sources)
        {
            this.presenceSources = sources;

            // Count() walks the sequence once for the log before the loop walks it again.
            Log.Debug($"Attaching presenceSources. Count={this.presenceSources.Count()};", tag: Tag.PresenceService);

            foreach (var source in sources)
            {
                source.PresencesReceived += PresenceSource_ReceivedPresences;
            }
        }

        private void PresenceSource_ReceivedPresences(object sender, PresencesReceivedEventArgs e)
        {
            // Changes are gathered here so that the events can be raised after the lock is
            // released and carry only the ids that changed.
            Dictionary<long, PresenceStates> updatedPresences = new System.Collections.Generic.Dictionary<long, PresenceStates>();
            Dictionary<long, string> updatedMessages = new System.Collections.Generic.Dictionary<long, string>();

            Log.Debug($"Received [{e.Presences.Count}] presences from [\"{sender}\"].", tag: Tag.PresenceService);
            lock (this.lockObject)
            {
                // Any batch, even an empty one, ends the hidden state.
                this.presencesReceived = true;
                foreach (var presence in e.Presences)
                {
                    if (!this.presences.ContainsKey(presence.Key))
                    {
                        // For an id seen for the first time, only the masked bits are stored, and
                        // the id is always reported, even if the result is None. Example: mask
                        // Online|Away with reported Online|Dnd stores Online.
                        updatedPresences[presence.Key] = presence.Value.PresenceStates & (e.RelevantStatesMask | PresenceStates.NoNetwork);
                        this.presences[presence.Key] = presence.Value.PresenceStates & (e.RelevantStatesMask | PresenceStates.NoNetwork);
                    }
                    else
                    {
                        var oldPresence = this.presences[presence.Key];
                        // Keeps the old bits outside the mask and NoNetwork, then ORs in the
                        // incoming masked bits. Example: old Online|InMeeting (1025), mask
                        // Online|Away|Dnd (7), reported Away (2) gives 1024 | 2 = 1026,
                        // Away|InMeeting. An id placed by AddIdsForMonitoring starts at NoNetwork,
                        // so its first report clears that bit unless the source sends it.
                        var newPresence = oldPresence &
                            (~e.RelevantStatesMask & ~PresenceStates.NoNetwork) |
                            (presence.Value.PresenceStates & (e.RelevantStatesMask | PresenceStates.NoNetwork));
                        // An unchanged result is neither stored nor raised.
                        if (newPresence != this.presences[presence.Key])
                        {
                            this.presences[presence.Key] = newPresence;
                            updatedPresences[presence.Key] = newPresence;
                        }
                    }

                    if (e.HasStatusMessage)
                    {
                        // GetStatusMessage takes the same lock again, which Monitor allows on the
                        // same thread. It treats a missing or null message as "".
                        if (GetStatusMessage(presence.Key) != presence.Value.StatusMessage)
                        {
                            updatedMessages[presence.Key] = presence.Value.StatusMessage;
                            this.messages[presence.Key] = presence.Value.StatusMessage;
                        }
                    }
                }
            }
           

            // Both events are raised outside the lock, on the thread that raised the source's
            // PresencesReceived.
            if (updatedPresences.Count > 0)
            {
                Log.Debug($"Raising \"OnPresenceChanged\" for [{updatedPresences.Count}] presences.", tag: Tag.PresenceService);
                var presenceEventArgs = new PresenceEventArgs(updatedPresences);
                OnPresenceChanged(presenceEventArgs);
            }

            if(updatedMessages.Count > 0)
            {
                Log.Debug($"Raising \"OnStatusMessageChanged\" for [{updatedMessages.Count}] status messages.", tag: Tag.PresenceService);
                var statusMessageEventArgs = new StatusMessageEventArgs(updatedMessages);
                OnStatusMessageChanged(statusMessageEventArgs);
            }
        }

        /// <summary>
        /// Returns NoNetwork for every id while hidden. Otherwise it returns the stored flags, or
        /// None for an id never seen.
        /// </summary>
        public PresenceStates GetPresenceStates(long PersonId)
        {
            lock (this.lockObject)
            {
                if (!this.presencesReceived)
                {
                    return PresenceStates.NoNetwork;
                }

                PresenceStates presence = PresenceStates.None;
                this.presences.TryGetValue(PersonId, out presence);
                return presence;
            }
        }

        public string GetStatusMessage(long PersonId)
        {
            string text = "";
            lock (this.lockObject)
            {
                if (!this.presencesReceived)
                {
                    return text;
                }
                
                // On a miss TryGetValue sets text to null, hence the fallback to "".
                this.messages.TryGetValue(PersonId, out text);
                return text ?? "";
            }
        }

        public void AddIdsForMonitoring(IEnumerable<long> personIds)
        {
            // Null or empty input is a no-op. The sequence is enumerated several times here, so a
            // one-shot sequence would misbehave.
            if (personIds == null || personIds.Count() == 0)
            {
                return;
            }

            Log.Debug($"Adding personIds for Monitoring. PersonIds.count: {personIds.Count()};", tag: Tag.PresenceService);

            // Sources are called before the lock is taken and receive every id in the call.
            foreach (var source in this.presenceSources)
            {
                source.AddIdForMonitoring(personIds);
            }

            lock (this.lockObject)
            {
                personIds.ForEach(p =>
                {
                    if (!this.presences.ContainsKey(p))
                    {
                        // Only set when absent, so re-adding an id that already has states keeps
                        // them.
                        this.presences[p] = PresenceStates.NoNetwork;
                    }

                    if (!this.monitoredIds.ContainsKey(p))
                    {
                        this.monitoredIds[p] = 0;
                    }

                    // Each occurrence counts, so adding [5, 5] and then removing [5] leaves 5
                    // monitored with a count of 1.
                    this.monitoredIds[p]++;
                });
            }
        }

        public void RemoveIdsFromMonitoring(IEnumerable<long> personIds)
        {
            if (personIds == null || personIds.Count() == 0)
            {
                return;
            }

            Log.Debug($"Removing personIds from monitoring. PersonIds.count: {personIds.Count()};", tag: Tag.PresenceService);
            var idsToRemove = new List<long>();
            lock (this.lockObject)
            {
                personIds.ForEach(p =>
                {
                    if (this.monitoredIds.ContainsKey(p))
                    {
                        // Ids that were never added are skipped, so the count cannot go negative.
                        this.monitoredIds[p]--;

                        if (this.monitoredIds[p] < 1)
                        {
                            // Only the watch count goes. The stored presence and message remain.
                            this.monitoredIds.Remove(p);
                            idsToRemove.Add(p);
                        }
                    }
                });
            }

            // Called outside the lock, and called even when no id reached zero.
            foreach (var source in this.presenceSources)
            {
                source.RemoveIdFromMonitoring(idsToRemove);
            }
        }

        public bool IsIdMonitored(long PersonId)
        {
            lock (this.lockObject)
            {
                // Checks the watch count, so an id is monitored only while at least one caller
                // still watches it.
                return this.monitoredIds.ContainsKey(PersonId);
            }
        }

        public void HideAllPresences()
        {
            System.Collections.Generic.Dictionary<long, PresenceStates> changedPresenceArgs;
            lock (this.lockObject)
            {
                // Stored states are untouched, so RefreshAllPresences can show them again.
                this.presencesReceived = false;
                // Every known id is reported as NoNetwork, whatever its stored flags.
                changedPresenceArgs = new System.Collections.Generic.Dictionary<long, PresenceStates>(
                    from p in this.presences.Keys
                    select new KeyValuePair<long, PresenceStates>(p, PresenceStates.NoNetwork)
                    );
            }
            // Raised after the lock is released, as in the received-batch handler; handlers
            // do not run under the lock.
            OnPresenceChanged(new PresenceEventArgs(changedPresenceArgs));
        }

        public void RefreshAllPresences()
        {
            System.Collections.Generic.Dictionary<long, PresenceStates> storedPresences;
            lock (this.lockObject)
            {
                // Re-raises every stored flag set, changed or not. Status messages are not
                // re-raised.
                this.presencesReceived = true;
                // A copy of the dictionary is handed out; handlers do not see later changes.
                storedPresences = new System.Collections.Generic.Dictionary<long, PresenceStates>(this.presences);
            }
            // Raised after the lock is released; handlers do not run under the lock.
            OnPresenceChanged(new PresenceEventArgs(storedPresences));
        }
    }
}
