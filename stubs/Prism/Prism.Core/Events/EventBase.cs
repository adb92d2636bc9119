// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    /// <summary>
    /// Base of the events handed out by <see cref="IEventAggregator"/>; holds the subscriptions
    /// (strong references) and dispatches them by <see cref="ThreadOption"/>.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        /// <summary>
        /// Context used for <see cref="ThreadOption.UIThread"/>; set by the event aggregator.
        /// </summary>
        internal SynchronizationContext SynchronizationContext { get; set; }

        internal SubscriptionToken AddSubscription(Delegate action, ThreadOption threadOption)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // The subscription holds the action strongly in this stub, unlike Prism, whose default
            // Subscribe keeps only a weak reference to the subscriber.
            var subscription = new Subscription(action, threadOption, new SubscriptionToken());
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        internal void RemoveSubscription(Delegate action)
        {
            lock (subscriptions)
            {
                int index = subscriptions.FindIndex(s => s.Action.Equals(action));
                if (index >= 0)
                {
                    subscriptions.RemoveAt(index);
                }
            }
        }

        internal void PublishCore(Action<Delegate> invoke)
        {
            Subscription[] snapshot;
            lock (subscriptions)
            {
                snapshot = subscriptions.ToArray();
            }

            foreach (Subscription subscription in snapshot)
            {
                Delegate action = subscription.Action;
                switch (subscription.ThreadOption)
                {
                    // A UIThread subscriber with no captured context runs inline in this stub,
                    // unlike Prism, which throws when such a subscription is made.
                    case ThreadOption.UIThread when SynchronizationContext != null:
                        SynchronizationContext.Post(_ => invoke(action), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        ThreadPool.QueueUserWorkItem(_ => invoke(action));
                        break;
                    default:
                        invoke(action);
                        break;
                }
            }
        }

        private sealed class Subscription
        {
            internal Subscription(Delegate action, ThreadOption threadOption, SubscriptionToken token)
            {
                Action = action;
                ThreadOption = threadOption;
                Token = token;
            }

            internal Delegate Action { get; }

            internal ThreadOption ThreadOption { get; }

            internal SubscriptionToken Token { get; }
        }
    }
}
