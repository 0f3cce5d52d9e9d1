/*
 * Publishes triggers and manages subscriptions through two channels: an injected Publisher and the
 * process-wide Hub.Default.
 */
using Ixvanix.Common.Misc;
using PubSub;
using System.Threading.Tasks;

namespace Ixvanix.Common.Implementation;

public class TriggerService : ITriggerService
{
    private readonly Publisher _publisher;

    public TriggerService(Publisher publisher)
    {
        _publisher = publisher;
    }

    /// <summary>
    /// Sends the trigger to both channels. The Hub publish is started but not awaited, so Push can
    /// return before Hub handlers run.
    /// </summary>
    public async Task Push<T>(T trigger)
    {
        await _publisher.Publish(trigger, PublishStrategy.ParallelNoWait);
        Hub.Default.PublishAsync(trigger);
        await Task.CompletedTask;
    }

    public async Task Subscribe<T>(object subscriber, System.Action<T> handler)
    {
        // The Exists check keeps the same subscriber and handler pair from being registered twice.
        if (!Hub.Default.Exists(subscriber, handler)) 
        {
            Hub.Default.Subscribe(subscriber, handler);
            await Task.CompletedTask;
        }
    }

    public async Task Unsubscribe<T>(object subscriber, System.Action<T> handler = null)
    {
        Hub.Default.Unsubscribe(subscriber, handler);
        await Task.CompletedTask;
    }

    /// <summary>
    /// Drops the Hub subscriptions of this subscriber and leaves the Publisher channel untouched.
    /// </summary>
    public void UnsubscribeFromAll(object subscriber)
    {
        Hub.Default.Unsubscribe(subscriber);
    }
}
