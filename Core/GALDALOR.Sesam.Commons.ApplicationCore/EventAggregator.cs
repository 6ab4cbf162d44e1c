/*
 * Routes messages to subscribers keyed by the message's runtime type. Subscribe stores a
 * Subscription that holds the handler either strongly or through a WeakReference, and returns its
 * token. Unsubscribe, and a timer sweep every two minutes, replace a type's list with a filtered
 * copy. Publish looks up the exact runtime type under a read lock, copies the list and invokes the
 * handlers synchronously on the caller's thread. A reader-writer lock guards the lists on top of
 * the concurrent dictionary, and Dispose only stops the cleanup timer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    public class EventAggregator : IEventAggregator, IDisposable
    {
        private readonly Timer cleanupTimer;

        private static readonly TimeSpan DefaultSubscriptionCleanupInterval = TimeSpan.FromMinutes(2);
        /// <summary>
        /// Keys are exact message types, so base classes and interfaces of a published message are
        /// not matched.
        /// </summary>
        private readonly ConcurrentDictionary<Type, List<Subscription>> eventMap = new ConcurrentDictionary<Type, List<Subscription>>();
        /// <summary>
        /// Orders list changes against reads. Subscribe adds to a list in place, while readers
        /// enumerate or copy it.
        /// </summary>
        private readonly ReaderWriterLockSlim lockSlim = new ReaderWriterLockSlim();

        public EventAggregator()
        {
            // The callback runs on a thread-pool thread, which is why ClearDeadSubscriptions takes
            // the write lock.
            cleanupTimer = new Timer(
                _ => ClearDeadSubscriptions(),
                null,
                DefaultSubscriptionCleanupInterval,
                DefaultSubscriptionCleanupInterval
            );
        }

        public IEnumerable<SubscriptionToken> GetSubscriptions<TMessage>()
        {
            lockSlim.EnterReadLock();
            try
            {
                if (eventMap.TryGetValue(typeof(TMessage), out List<Subscription> subscriptions) && subscriptions.Count > 0)
                {
                    // ToArray materialises the tokens while the read lock is held, so callers
                    // never enumerate the live list.
                    return GetNonEmptySubscriptions(subscriptions).ToArray();
                }
            }
            finally
            {
                lockSlim.ExitReadLock();
            }

            return GetEmptySubscriptions();
        }

        public void Publish<TMessage>(TMessage message) where TMessage : class
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            PublishInternal(message);
        }

        public SubscriptionToken Subscribe<TMessage>(Action<TMessage> actionToPerform)
        {
            // Defaults to a strong reference, so the handler and its target stay alive until they
            // are unsubscribed.
            return Subscribe(actionToPerform, true);
        }

        public SubscriptionToken Subscribe<TMessage>(Action<TMessage> actionToPerform, bool keepReferenceAlive)
        {
            return SubscribeInternal(typeof(TMessage), actionToPerform, keepReferenceAlive);
        }

        public void Unsubscribe(SubscriptionToken subscriptionToken)
        {
            lockSlim.EnterWriteLock();
            try
            {
                if (eventMap.TryGetValue(subscriptionToken.MessageType, out List<Subscription> subscriptions))
                {
                    // Builds a filtered copy rather than removing in place. A token that is not in
                    // the list leaves the contents unchanged.
                    subscriptions = subscriptions.Where(subscription => subscription.Token != subscriptionToken).ToList();

                    eventMap[subscriptionToken.MessageType] = subscriptions;
                }
            }
            finally
            {
                lockSlim.ExitWriteLock();
            }
        }

        private static IEnumerable<SubscriptionToken> GetEmptySubscriptions()
        {
            return Array.Empty<SubscriptionToken>();
        }

        private static IEnumerable<SubscriptionToken> GetNonEmptySubscriptions(IEnumerable<Subscription> subscriptions)
        {
            return subscriptions.Select(subscription => subscription.Token);
        }

        private void PublishInternal<TMessage>(TMessage messageType)
        {
            lockSlim.EnterReadLock();
            // Uses the runtime type, so publishing a Derived instance through Publish<Base>
            // reaches only the subscribers of Derived.
            if (!eventMap.TryGetValue(messageType.GetType(), out List<Subscription> subscribers))
            {
                lockSlim.ExitReadLock();
                return;
            }

            lockSlim.ExitReadLock();
            // Handlers run on an array copy, so a handler that subscribes or unsubscribes does not
            // change the current dispatch.
            CallMessageHandlers(messageType, subscribers.ToArray());
        }

        private static void CallMessageHandlers<TMessage>(TMessage messageType, Subscription[] subscribers)
        {
            foreach (Subscription subscriber in subscribers)
            {
                // A weak handler whose delegate has been collected reads as null and is skipped
                // until the sweep removes it.
                if (subscriber == null || subscriber.Handler == null)
                {
                    continue;
                }

                Delegate handler = subscriber.Handler;

                // The typed cast avoids reflection. DynamicInvoke covers a handler whose delegate
                // type differs from Action<TMessage>, for example an Action<Derived> reached
                // through Publish<object>. Its exceptions then arrive wrapped in
                // TargetInvocationException.
                if (handler is Action<TMessage> action)
                {
                    action(messageType);
                }
                else
                {
                    handler.DynamicInvoke(messageType);
                }
            }
        }

        private SubscriptionToken SubscribeInternal(Type messageType, Delegate action, bool keepReferenceAlive)
        {
            var subscription = Subscription.Create(messageType, action, keepReferenceAlive);

            lockSlim.EnterWriteLock();
            try
            {
                if (eventMap.TryGetValue(messageType, out List<Subscription> subscribers))
                {
                    subscribers.Add(subscription);
                }
                else
                {
                    // The first subscriber for a type creates that type's list.
                    eventMap[messageType] = [subscription];
                }
            }
            finally
            {
                lockSlim.ExitWriteLock();
            }

            return subscription.Token;
        }

        private void ClearDeadSubscriptions()
        {
            lockSlim.EnterWriteLock();
            try
            {
                foreach (Type eventType in eventMap.Keys)
                {
                    if (eventMap.TryGetValue(eventType, out List<Subscription> subscriptions))
                    {
                        // Drops subscriptions whose Handler is null, which for a weak subscription
                        // means its delegate has been collected.
                        subscriptions = subscriptions.Where(subscription => subscription.Handler != null).ToList();
                        eventMap[eventType] = subscriptions;
                    }
                }
            }
            finally
            {
                lockSlim.ExitWriteLock();
            }
        }

        public void Dispose()
        {
            cleanupTimer?.Dispose();
        }
    }

    internal class Subscription
    {
        private readonly bool keepReferenceAlive;
        private readonly object target;
        private readonly SubscriptionToken token;

        private Subscription(Delegate action, SubscriptionToken token, bool keepReferenceAlive)
        {
            this.keepReferenceAlive = keepReferenceAlive;
            // The weak reference points at the delegate itself. A lambda that nothing else
            // references can therefore be collected soon after Subscribe, even while its target
            // object is still alive.
            target = keepReferenceAlive ? action : new WeakReference(action);
            this.token = token;
        }

        public Delegate Handler => keepReferenceAlive ? (Delegate)target : (Delegate)((WeakReference)target).Target;
        public SubscriptionToken Token => token;

        public static Subscription Create(Type messageType, Delegate actionToPerform, bool keepReferenceAlive)
        {
            // Each subscription gets a new GUID, so subscribing the same handler twice yields two
            // tokens and two calls per publish.
            var token = new SubscriptionToken(Guid.NewGuid(), messageType);
            return new Subscription(actionToPerform, token, keepReferenceAlive);
        }
    }
}
