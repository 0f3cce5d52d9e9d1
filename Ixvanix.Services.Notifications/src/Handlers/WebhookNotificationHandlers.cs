/*
 * Subscribes to AlertPriceReached notifications and hands each one unchanged to the webhook
 * service. It runs alongside the other handlers of this notification type, and the logger is
 * forwarded only to the base handler.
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
    public class WebhookNotificationHandlers : BaseRequestHandler,
                                               INotificationHandler<AlertPriceReached>
    {
        private readonly IWebhookService _webhookService;

        public WebhookNotificationHandlers(ILogger<EmailNotificationHandlers> logger,
                                            IWebhookService webhookService) : base(logger)
        {
            _webhookService = webhookService;
        }
        
        /// <summary>
        /// Returns the service's task rather than awaiting it, so the publisher sees the webhook
        /// service's outcome directly.
        /// </summary>
        public Task Handle(AlertPriceReached notification, CancellationToken cancellationToken)
        {
            return _webhookService.Handle(notification);
        }
    }
}
