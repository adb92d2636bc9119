// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    /// <summary>
    /// Hands out one shared instance per event type.
    /// </summary>
    public interface IEventAggregator
    {
        /// <summary>
        /// Returns the instance of TEvent, creating it on first use.
        /// </summary>
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }

    /// <summary>
    /// Event aggregator that captures <see cref="SynchronizationContext.Current"/> at construction
    /// for <see cref="ThreadOption.UIThread"/> subscribers.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        /// <inheritdoc/>
        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEvent), out EventBase existing))
                {
                    existing = new TEvent { SynchronizationContext = context };
                    events.Add(typeof(TEvent), existing);
                }

                return (TEvent)existing;
            }
        }
    }
}
