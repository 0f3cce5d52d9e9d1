/*
 * Handles the AddNotificationRequest command through MediatR by passing the request's type, title
 * and content to the injected chrome notification service. The logger goes only to the base
 * handler, and the command yields no response beyond MediatR's Unit.
 */
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Requests.Models.ChromeNotifications;
using Ixvanix.Services.Notifications.Services;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Services.Notifications.Handlers
{
    public class ChromeNotificationHandlers : BaseRequestHandler,
                                              IRequestHandler<AddNotificationRequest>
    {
        private readonly IChromeNotificationService _notificationService;

        public ChromeNotificationHandlers(IChromeNotificationService notificationService,
                                          ILogger<ChromeNotificationHandlers> logger) : base(logger)
        {
            _notificationService = notificationService;
        }

        public async Task<Unit> Handle(AddNotificationRequest request, CancellationToken cancellationToken)
        {
            await _notificationService.Add(request.Type, request.Title, request.Content);

            // Requests without a response type still return Unit in MediatR, so the method ends
            // with its single value once Add has completed.
            return Unit.Value;
        }
    }
}
