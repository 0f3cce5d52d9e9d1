/*
 * Answers four test commands, one per delivery channel, by calling SendTestNotification on the
 * matching injected service. Email, Telegram, webhook and local app services are held in separate
 * fields and each is used by exactly one Handle overload. Only the email command declares a
 * response type; the other three complete with MediatR's Unit once their send has finished.
 */
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Requests.Models.Notifications;
using Ixvanix.Services.Notifications.Services;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Services.Notifications.Handlers
{
    public class NotificationRequestHandlers : BaseRequestHandler,
                                               IRequestHandler<SendTestEmailNotificationCommand, string>,
                                               IRequestHandler<SendTestTelegramNotificationCommand>,
                                               IRequestHandler<SendTestWebhookNotificationCommand>,
                                               IRequestHandler<SendTestLocalAppNotificationCommand>
    {
        private readonly IEmailService   _emailService;
        private readonly ITelegramService _telegramService;
        private readonly IWebhookService  _webhookService;
        private readonly ILocalAppService _localAppService;

        public NotificationRequestHandlers(ILogger<NotificationRequestHandlers> logger,
                                           IEmailService emailService,
                                           ITelegramService telegramService,
                                           IWebhookService webhookService,
                                           ILocalAppService localAppService) : base(logger)
        {
            _emailService    = emailService;
            _telegramService = telegramService;
            _webhookService  = webhookService;
            _localAppService = localAppService;
        }

        /// <summary>
        /// The string produced by the email service becomes the command's response unchanged; the
        /// task is returned without awaiting, so its result and any exception flow straight to the
        /// sender.
        /// </summary>
        public Task<string> Handle(SendTestEmailNotificationCommand request, CancellationToken cancellationToken)
        {
            return _emailService.SendTestNotification();
        }

        /// <summary>
        /// Awaits the send so that an exception from the Telegram service surfaces before Unit is
        /// returned.
        /// </summary>
        public async Task<Unit> Handle(SendTestTelegramNotificationCommand request, CancellationToken cancellationToken)
        {
            await _telegramService.SendTestNotification();

            return Unit.Value;
        }

        /// <summary>
        /// Same pattern as the Telegram test: the webhook send must complete before the command
        /// reports completion.
        /// </summary>
        public async Task<Unit> Handle(SendTestWebhookNotificationCommand request, CancellationToken cancellationToken)
        {
            await _webhookService.SendTestNotification();

            return Unit.Value;
        }

        /// <summary>
        /// The local app test follows the same await-then-Unit pattern as the other channels
        /// without a string result.
        /// </summary>
        public async Task<Unit> Handle(SendTestLocalAppNotificationCommand request, CancellationToken cancellationToken)
        {
            await _localAppService.SendTestNotification();

            return Unit.Value;
        }
    }
}
