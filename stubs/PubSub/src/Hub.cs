// Stand-in for the PubSub package's Hub (not served by the registry): a working in-process publish/subscribe
// hub, written from its one caller, Ixvanix.Common.Implementation.TriggerService (Ixvanix.Common).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PubSub
{
    /// <summary>
    /// Handlers are kept per subscriber object (by reference) and message type; a published message reaches
    /// every handler whose message type accepts it.
    /// </summary>
    public class Hub
    {
        public static Hub Default { get; } = new Hub();

        private readonly object _gate = new object();
        private readonly List<(object Subscriber, Type MessageType, Delegate Handler)> _handlers = new();

        public void Subscribe<T>(object subscriber, Action<T> handler)
        {
            lock (_gate) _handlers.Add((subscriber, typeof(T), handler));
        }

        public bool Exists<T>(object subscriber, Action<T> handler)
        {
            lock (_gate) return _handlers.Any(h => Matches(h, subscriber, typeof(T), handler));
        }

        /// <summary>Removes the subscriber's handlers for T; only the given one when a handler is passed.</summary>
        public void Unsubscribe<T>(object subscriber, Action<T> handler = null)
        {
            lock (_gate) _handlers.RemoveAll(h => Matches(h, subscriber, typeof(T), handler));
        }

        /// <summary>Removes every handler of the subscriber.</summary>
        public void Unsubscribe(object subscriber)
        {
            lock (_gate) _handlers.RemoveAll(h => Matches(h, subscriber, null, null));
        }

        /// <summary>
        /// Calls, on the caller's thread and in subscription order, each handler that accepts the message; a handler's
        /// exception ends the task, not the caller.
        /// </summary>
        public Task PublishAsync<T>(T data)
        {
            var messageType = data?.GetType() ?? typeof(T);
            List<Delegate> targets;
            lock (_gate)
                targets = _handlers.Where(h => h.MessageType.IsAssignableFrom(messageType)).Select(h => h.Handler).ToList();
            try { foreach (var handler in targets) handler.DynamicInvoke(data); }
            catch (Exception e) { return Task.FromException(e); }
            return Task.CompletedTask;
        }

        private static bool Matches((object Subscriber, Type MessageType, Delegate Handler) h, object subscriber, Type messageType, Delegate handler) =>
            ReferenceEquals(h.Subscriber, subscriber)
            && (messageType == null || h.MessageType == messageType)
            && (handler == null || Equals(h.Handler, handler));
    }
}
