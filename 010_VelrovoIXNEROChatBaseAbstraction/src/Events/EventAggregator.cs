// Stands in for the Prism event aggregator (Velrovo.IXNERO.Events), which no registry serves:
// typed pub/sub events fetched by type, each subscriber run on the thread its ThreadOption names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Velrovo.IXNERO.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new();
        // The context of the thread that created the aggregator is the UI thread for UIThread subscribers.
        private readonly SynchronizationContext? _uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = _uiContext };
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<(Delegate Action, ThreadOption Option)> _subscriptions = new();

        public SynchronizationContext? SynchronizationContext { get; set; }

        protected void InternalSubscribe(Delegate action, ThreadOption option)
        {
            ArgumentNullException.ThrowIfNull(action);
            lock (_subscriptions) _subscriptions.Add((action, option));
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                var index = _subscriptions.FindIndex(s => Equals(s.Action, action));
                if (index >= 0) _subscriptions.RemoveAt(index);
            }
        }

        protected void InternalPublish(Action<Delegate> invoke)
        {
            List<(Delegate Action, ThreadOption Option)> snapshot;
            lock (_subscriptions) snapshot = _subscriptions.ToList();

            foreach (var (action, option) in snapshot)
            {
                switch (option)
                {
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => invoke(action));
                        break;
                    case ThreadOption.UIThread when SynchronizationContext != null:
                        SynchronizationContext.Post(_ => invoke(action), null);
                        break;
                    default:
                        invoke(action);
                        break;
                }
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread) => InternalSubscribe(action, threadOption);

        public void Unsubscribe(Action action) => InternalUnsubscribe(action);

        public void Publish() => InternalPublish(a => ((Action)a)());
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread) => InternalSubscribe(action, threadOption);

        public void Unsubscribe(Action<TPayload> action) => InternalUnsubscribe(action);

        public void Publish(TPayload payload) => InternalPublish(a => ((Action<TPayload>)a)(payload));
    }
}
