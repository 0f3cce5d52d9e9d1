/*
 * Subscribes to AlertPriceReached notifications and hands each one unchanged to the email service.
 * MediatR publishes a notification to every handler registered for it, so this runs for the same
 * alert as the local app, Telegram and webhook handlers.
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
    public class EmailNotificationHandlers : BaseRequestHandler,
                                             INotificationHandler<AlertPriceReached>
    {
        private readonly IEmailService _emailService;

        public EmailNotificationHandlers(ILogger<EmailNotificationHandlers> logger,
                                         IEmailService emailService) : base(logger)
        {
            _emailService = emailService;
        }
        
        /// <summary>
        /// Returns the service's task directly instead of awaiting it, so any fault reaches the
        /// publisher through that task.
        /// </summary>
        public Task Handle(AlertPriceReached notification, CancellationToken cancellationToken)
        {
            return _emailService.Handle(notification);
        }
    }
}
