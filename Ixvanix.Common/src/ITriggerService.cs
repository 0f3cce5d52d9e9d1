using System;
using System.Threading.Tasks;
using Ixvanix.Common.Misc;

namespace Ixvanix.Common
{
    /// <summary>
    /// Provides trigger (EventBus) by specific types to publish and subscribe.
    /// </summary>
    public interface ITriggerService
    {
        /// <summary>
        /// Pushes the specified trigger to available subscribers.
        /// </summary>
        /// <param name="trigger">The trigger.</param>
        Task Push<T>(T trigger);
        /// <summary>
        /// Subscribes the specified subscriber.
        /// </summary>
        /// <param name="subscriber">The subscriber.</param>
        /// <param name="handler">The handler.</param>
        Task Subscribe<T>(object subscriber, Action<T> handler);

        /// <summary>
        /// Unsubscribes the specified subscriber.
        /// </summary>
        /// <param name="subscriber">The subscriber.</param>
        /// <param name="handler">The handler.</param>
        Task Unsubscribe<T>(object subscriber, Action<T> handler = null);

        /// <summary>
        /// Unsubscribes the subscriber from all.
        /// </summary>
        /// <param name="subscriber">The subscriber.</param>
        void UnsubscribeFromAll(object subscriber);
    }
}
