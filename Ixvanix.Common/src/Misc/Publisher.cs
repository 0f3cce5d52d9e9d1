/*
 * Publishes a notification through a new CustomMediator built for each call. The mediator's
 * publish callback hands the handler list to Run, so the chosen strategy travels with the call and
 * nothing is shared between publishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace Ixvanix.Common.Misc;

/// <summary>
/// Publishes a notification to its MediatR handlers with the chosen PublishStrategy.
/// </summary>
public class Publisher(ServiceFactory serviceFactory)
{
    public Task Publish(object notification, PublishStrategy strategy, CancellationToken cancellationToken = default)
        => new CustomMediator(serviceFactory, (handlers, n, ct) => Run(strategy, handlers, n, ct)).Publish(notification, cancellationToken);

    private static async Task Run(PublishStrategy strategy, IEnumerable<Func<INotification, CancellationToken, Task>> handlers, INotification n, CancellationToken ct)
    {
        switch (strategy)
        {
            case PublishStrategy.ParallelNoWait:
                // The tasks are discarded, so Publish can finish before any handler runs, and
                // handler exceptions are never observed.
                foreach (var handler in handlers) _ = Task.Run(() => handler(n, ct));
                break;
            case PublishStrategy.ParallelWhenAll:
                await Task.WhenAll(handlers.Select(handler => Task.Run(() => handler(n, ct))));
                break;
            case PublishStrategy.ParallelWhenAny:
                // Returns as soon as the first handler finishes, even if that handler faulted; the
                // rest keep running and their failures go unobserved.
                await Task.WhenAny(handlers.Select(handler => Task.Run(() => handler(n, ct))));
                break;
            case PublishStrategy.Async:
                // Each handler is invoked in turn on the calling thread and runs synchronously
                // until its first await; after that, the handlers overlap.
                await Task.WhenAll(handlers.Select(handler => handler(n, ct)));
                break;
            case PublishStrategy.SyncStopOnException:
                foreach (var handler in handlers) await handler(n, ct);
                break;
            default:
                // Any strategy value not listed above lands here. Every handler runs in order
                // regardless of failures, and all the errors are then thrown together.
                var errors = new List<Exception>();
                foreach (var handler in handlers)
                {
                    try { await handler(n, ct); }
                    catch (Exception e) { errors.Add(e); }
                }
                if (errors.Count > 0) throw new AggregateException(errors);
                break;
        }
    }
}
