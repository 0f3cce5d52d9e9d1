using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace Ixvanix.Common.Misc;

/// <summary>
/// Custom mediator implementation that allows for custom handling of notifications during the publish process.
/// </summary>
public class CustomMediator(ServiceFactory serviceFactory, Func<IEnumerable<Func<INotification, CancellationToken, Task>>, INotification, CancellationToken, Task> publish) : Mediator(serviceFactory)
{
    /// <summary>
    /// How handlers run (sequentially, in parallel, or with error aggregation) is entirely up to
    /// the publish delegate given to the constructor.
    /// </summary>
    protected override Task PublishCore(IEnumerable<Func<INotification, CancellationToken, Task>> allHandlers, INotification notification, CancellationToken cancellationToken)
    {
        return publish(allHandlers, notification, cancellationToken);
    }
}
