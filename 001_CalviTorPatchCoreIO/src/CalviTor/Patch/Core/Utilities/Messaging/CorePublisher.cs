/*
 * Routes messages to listeners registered under the same static type argument. Subscribe creates a
 * listener list the first time a type is used. PublishImmediate then calls each listener
 * synchronously, in subscription order, before it returns.
 */
using System;
using System.Collections.Generic;

namespace CalviTor.Patch.Core.Utilities.Messaging
{
    /// <summary>
    /// Keeps listeners by the exact message type and calls them in the order they subscribed.
    /// </summary>
    public class CorePublisher : ICorePublisher
    {
        /// <summary>
        /// Lookup uses typeof(T) exactly, so a listener registered for a base or interface type is
        /// not called for a message published as a derived type.
        /// </summary>
        private readonly Dictionary<Type, List<Delegate>> _listeners = new Dictionary<Type, List<Delegate>>();

        public void Subscribe<T>(Action<T> listener) where T : ICoreMessage
        {
            if (!_listeners.TryGetValue(typeof(T), out var listeners))
            {
                listeners = new List<Delegate>();
                _listeners.Add(typeof(T), listeners);
            }

            // There is no duplicate check, so a listener subscribed twice is called twice.
            listeners.Add(listener);
        }

        public void PublishImmediate<T>(T message) where T : ICoreMessage
        {
            if (!_listeners.TryGetValue(typeof(T), out var listeners))
            {
                // Publishing a type that has no subscribers does nothing.
                return;
            }

            foreach (var listener in listeners)
            {
                ((Action<T>)listener)(message);
            }
        }
    }
}
