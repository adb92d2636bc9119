// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;

namespace Prism.Events
{
    /// <summary>
    /// An event without a payload.
    /// </summary>
    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// Subscribes an action, called on the publisher's thread.
        /// </summary>
        public SubscriptionToken Subscribe(Action action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// Subscribes an action, called on the thread given by threadOption.
        /// </summary>
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption)
        {
            return AddSubscription(action, threadOption);
        }

        /// <summary>
        /// Removes the first subscription of an equal action.
        /// </summary>
        public void Unsubscribe(Action action)
        {
            RemoveSubscription(action);
        }

        /// <summary>
        /// Calls every subscriber.
        /// </summary>
        public void Publish()
        {
            PublishCore(action => ((Action)action)());
        }
    }

    /// <summary>
    /// An event with a payload of type TPayload.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Subscribes an action, called on the publisher's thread.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// Subscribes an action, called on the thread given by threadOption.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return AddSubscription(action, threadOption);
        }

        /// <summary>
        /// Removes the first subscription of an equal action.
        /// </summary>
        public void Unsubscribe(Action<TPayload> action)
        {
            RemoveSubscription(action);
        }

        /// <summary>
        /// Calls every subscriber with the payload.
        /// </summary>
        public void Publish(TPayload payload)
        {
            PublishCore(action => ((Action<TPayload>)action)(payload));
        }
    }
}
