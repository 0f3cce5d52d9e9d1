/*
 * Subscribes to AlertPriceReached notifications and hands each one unchanged to the local app
 * service. It is one of several handlers for this notification type, and MediatR invokes each of
 * them for every published alert.
 */
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Requests.Notifications.Alerts;
using Ixvanix.Services.Notifications.Services;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Services.Notifications.Handlers
{
    public class LocalAppNotificationHandlers : BaseRequestHandler,
                                                INotificationHandler<AlertPriceReached>
    {
        private readonly ILocalAppService _localAppService;

        public LocalAppNotificationHandlers(ILogger<LocalAppNotificationHandlers> logger,
                                            ILocalAppService localAppService) : base(logger)
        {
            _localAppService = localAppService;
        }
        
        /// <summary>
        /// Passes the service's task straight back, so completion and any failure are observed by
        /// whoever published the notification.
        /// </summary>
        public Task Handle(AlertPriceReached notification, CancellationToken cancellationToken)
        {
            return _localAppService.Handle(notification);
        }
    }
}
