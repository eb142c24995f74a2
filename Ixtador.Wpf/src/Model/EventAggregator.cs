/*
 * Routes published events to subscribers by the closed ISubscriber<T> interfaces they implement,
 * holding each subscriber only through a weak reference. Subscribe files one shared reference
 * under every ISubscriber<> interface found. Publish copies the list for ISubscriber<TEvent> under
 * the lock and posts each OnEvent call to a synchronization context. It then removes references
 * whose targets were collected. All dictionary and list access goes through the single lock
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Ixtador.Wpf.Model
{
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, List<WeakReference>> eventSubscribers = new Dictionary<Type, List<WeakReference>>();
        private readonly object locker = new object();

        public void Subscribe(object subscriber)
        {
            lock (locker) {
                var subscribedInterfaces = subscriber
                    .GetType()
                    .GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof (ISubscriber<>));

                // A single reference is shared by all lists, and calling Subscribe twice with the
                // same object adds a second one, so that object then receives each event twice.
                var reference = new WeakReference(subscriber);

                foreach (var i in subscribedInterfaces) {
                    var subscribers = GetSubscribers(i);
                    subscribers.Add(reference);
                }
            }
        }

        public void Publish<TEvent>(TEvent eventToPublish)
        {
            var openSubscriberType = typeof (ISubscriber<>);

            // The lookup uses the static type TEvent exactly; Publish<object>(x) reaches only
            // ISubscriber<object>, never an ISubscriber<string>, even when x is a string.
            var subscriberType = openSubscriberType.MakeGenericType(typeof (TEvent));

            // GetSubscribers adds an empty list for an event type nobody subscribed to, so the
            // rest of the method simply finds nothing to call.
            var subscribers = GetSubscribers(subscriberType);
            List<WeakReference> snapshot;
            lock (locker) {
                snapshot = subscribers.ToList();
            }

            var expiredReferences = new List<WeakReference>();

            // This enumerates a copy taken under the lock, so a Subscribe meanwhile cannot break it.
            foreach (var w in snapshot) {
                if (w.IsAlive) {
                    var subscriber = (ISubscriber<TEvent>) w.Target;
                    // Post is asynchronous, so OnEvent runs after Publish returns; without a
                    // current context, the default one queues the call to the thread pool.
                    var sc = SynchronizationContext.Current ?? new SynchronizationContext();
                    sc.Post(s => subscriber.OnEvent(eventToPublish), null);
                } else {
                    expiredReferences.Add(w);
                }
            }

            // The lock is taken a second time only when something actually needs pruning.
            if (!expiredReferences.Any()) {
                return;
            }
            lock (locker) {
                foreach (var expired in expiredReferences) {
                    subscribers.Remove(expired);
                }
            }
        }

        /// <summary>
        /// Returns the live list stored in the dictionary, so any later read or change of it must
        /// hold the same lock.
        /// </summary>
        private List<WeakReference> GetSubscribers(Type subscriberType)
        {
            lock (locker) {
                List<WeakReference> subscribers;
                if (!eventSubscribers.TryGetValue(subscriberType, out subscribers)) {
                    subscribers = new List<WeakReference>();
                    eventSubscribers.Add(subscriberType, subscribers);
                }
                return subscribers;
            }
        }
    }
}
