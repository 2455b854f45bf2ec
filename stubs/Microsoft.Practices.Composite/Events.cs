// Stand-in for the Composite Application Library's event aggregator (CAL is served by no registry).
// Written from its callers in this program: GetEvent, Subscribe, Unsubscribe and Publish.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Practices.Composite.Events
{
    /// <summary>
    /// Hands out one event object per event type.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Keeps one instance of each event type it is asked for.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                EventBase existing;
                if (!events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType();
                    events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>
    /// Base of every event the aggregator hands out.
    /// </summary>
    public abstract class EventBase
    {
    }

    /// <summary>
    /// Identifies one subscription, so it can be removed again.
    /// </summary>
    public class SubscriptionToken
    {
    }
}

namespace Microsoft.Practices.Composite.Presentation.Events
{
    using Microsoft.Practices.Composite.Events;

    /// <summary>
    /// The thread a subscriber is called on.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>On the thread that publishes.</summary>
        PublisherThread,
        /// <summary>Through the synchronization context that was current when the subscriber subscribed.</summary>
        UIThread
    }

    /// <summary>
    /// An event with a payload of type TPayload; subscribers are called when it is published.
    /// </summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly List<EventSubscription<TPayload>> subscriptions = new List<EventSubscription<TPayload>>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            EventSubscription<TPayload> subscription = new EventSubscription<TPayload>(action, keepSubscriberReferenceAlive,
                threadOption == ThreadOption.UIThread ? SynchronizationContext.Current : null);
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Matches(subscriber));
            }
        }

        /// <summary>
        /// Calls every live subscriber with the payload; subscribers whose target was collected are dropped.
        /// </summary>
        public void Publish(TPayload payload)
        {
            List<Action<TPayload>> actions = new List<Action<TPayload>>();
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.GetAction() == null);
                foreach (EventSubscription<TPayload> subscription in subscriptions)
                {
                    actions.Add(subscription.GetDispatchingAction());
                }
            }
            foreach (Action<TPayload> action in actions)
            {
                if (action != null)
                {
                    action(payload);
                }
            }
        }
    }
}
