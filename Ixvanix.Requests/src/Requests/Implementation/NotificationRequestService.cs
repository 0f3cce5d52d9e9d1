/*
 * Triggers test notifications over four channels (Telegram, email, webhook and the local app) by
 * sending one parameterless command per channel through the mediator.
 */
using Ixvanix.Requests.Models.Notifications;
using MediatR;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class NotificationRequestService : RequestServiceBase, INotificationRequestService
    {
        public NotificationRequestService(IMediator mediator) : base(mediator)
        {
        }

        public Task SendTestTelegramNotification()
        {
            return Mediator.Send(new SendTestTelegramNotificationCommand());
        }

        /// <summary>
        /// Only the email test returns a value, which is the string produced by the handler of its
        /// command.
        /// </summary>
        public Task<string> SendTestEmailNotification()
        {
            return Mediator.Send(new SendTestEmailNotificationCommand());
        }

        public Task SendTestWebhookNotification()
        {
            return Mediator.Send(new SendTestWebhookNotificationCommand());
        }

        public Task SendTestLocalAppNotification()
        {
            return Mediator.Send(new SendTestLocalAppNotificationCommand());
        }
    }
}
