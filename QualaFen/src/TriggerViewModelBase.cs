using System;
using Ixvanix.Common;
using Microsoft.Extensions.Logging;

/// <summary>
/// Base of the list view models that follow trigger notifications: Dispose drops every subscription they made.
/// </summary>
internal abstract class TriggerViewModelBase : IDisposable
{
    protected readonly ITriggerService _triggerServiceBase;
    protected readonly ILogger _logger;

    protected TriggerViewModelBase(ITriggerService triggerService, ILogger logger)
    {
        _triggerServiceBase = triggerService;
        _logger = logger;
    }

    protected ILogger Logger => _logger;

    public virtual void Dispose() => _triggerServiceBase.UnsubscribeFromAll(this);
}
