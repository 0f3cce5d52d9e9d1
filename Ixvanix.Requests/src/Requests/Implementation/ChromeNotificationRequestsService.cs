/*
 * Queues a browser notification by packing type, title and content into an AddNotificationRequest
 * and sending it through the mediator. The returned task completes when the handler finishes.
 */
using Ixvanix.Models.Enums;
using Ixvanix.Requests.Models.ChromeNotifications;
using MediatR;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class ChromeNotificationRequestsService : RequestServiceBase, IChromeNotificationRequestsService
    {
        public ChromeNotificationRequestsService(IMediator mediator) : base(mediator)
        {
        }

        public Task Add(ChromeNotificationType type, string title, string content)
        {
            return Mediator.Send(new AddNotificationRequest
            {
                Type = type,
                Title = title,
                Content = content
            });
        }
    }
}
