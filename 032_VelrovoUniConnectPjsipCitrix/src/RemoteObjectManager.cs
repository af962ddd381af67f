/*
 * Keeps a thread-safe registry of remote objects keyed by their ObjectId, guarded by a lock on the
 * dictionary. Every change rebuilds list copies of the keys and values under that lock, so Keys
 * and Values hand out snapshots that callers can enumerate without the lock while other threads
 * add or remove. The indexer, Count, Find and Loop read the live dictionary inside the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.Pjsip.Citrix
{
    internal class RemoteObjectManager<T> where T : CitrixRemoteObject
    {
        private readonly Dictionary<int, T> objects = new Dictionary<int, T>();

        /// <summary>
        /// Snapshot copies replaced by UpdateLists, so a list already handed out never changes
        /// afterwards.
        /// </summary>
        private IEnumerable<int> keys = new List<int>();
        private IEnumerable<T> values = new List<T>();

        public T this[int objectId]
        {
            get
            {
                // Ids of zero or below fail validation before the lookup; a valid but unknown id
                // yields null rather than throwing.
                Validate.IsGreaterThanZero("objectId", objectId, "Item");

                lock (objects)
                {
                    if (objects.ContainsKey(objectId))
                    {
                        return objects[objectId];
                    }
                }

                return null;
            }
        }
        public T Get(int objectId) => this[objectId];


        public IEnumerable<int> Keys
        {
            get
            {
                lock (objects)
                {
                    return keys;
                }
            }
        }

        public IEnumerable<T> Values
        {
            get
            {
                lock (objects)
                {
                    return values;
                }
            }
        }

        public int Count
        {
            get
            {
                lock (objects)
                {
                    return objects.Count;
                }
            }
        }

        public List<T> Find(Predicate<T> condition)
        {
            lock (objects)
            {
                // The predicate runs while the lock is held, and the result is a new list detached
                // from the dictionary.
                return objects.Where((o) => condition(o.Value)).Select((o) => o.Value).ToList();
            }
        }


        public void Loop(Action<T> action)
        {
            Validate.IsNotNull("action", action, nameof(Loop));

            // The action runs under the lock, so it must not add, remove or clear on this manager:
            // the lock is reentrant on the same thread, but changing the dictionary during the
            // foreach throws.
            lock (objects)
            {
                foreach (var o in objects.Values)
                {
                    action(o);
                }
            }
        }

        public void Add(T objectToAdd)
        {
            Validate.IsNotNull("objectToAdd", objectToAdd, nameof(Add));

            lock (objects)
            {
                // An object whose ObjectId is already present replaces the earlier entry instead
                // of throwing.
                objects[objectToAdd.ObjectId] = objectToAdd;
                UpdateLists();
            }

            Log.Debug($"Added {objectToAdd.GetType().Name} {objectToAdd.ObjectId} to object list.", tag: Tag.UniconnectPjsipCitrix);
        }

        public void Remove(int objectId)
        {
            Validate.IsGreaterThanZero("objectId", objectId, nameof(Remove));

            var type = "";

            lock (objects)
            {
                if (objects.ContainsKey(objectId))
                {
                    type = objects[objectId].GetType().Name;
                    objects.Remove(objectId);
                    UpdateLists();
                }
            }

            // Logs only when an entry was actually removed; unknown ids are ignored without a
            // message.
            if (type != "")
            {
                Log.Debug($"Removed {type} {objectId} from object list.", tag: Tag.UniconnectPjsipCitrix);
            }
        }

        public void Remove(T objectToRemove)
        {
            Validate.IsNotNull("objectToRemove", objectToRemove, nameof(Remove));

            Remove(objectToRemove.ObjectId);
        }

        public void Clear()
        {
            lock (objects)
            {
                objects.Clear();
                UpdateLists();
            }
        }

        /// <summary>
        /// Must run with the lock held, after each change to the dictionary.
        /// </summary>
        private void UpdateLists()
        {
            keys = objects.Keys.ToList();
            values = objects.Values.ToList();
        }
    }
}
