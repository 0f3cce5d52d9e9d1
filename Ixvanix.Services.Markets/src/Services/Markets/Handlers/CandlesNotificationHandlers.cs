/*
 * Forwards candle updates received over the websocket, published as CandlesWebsocketUpdate
 * notifications, straight to ICandlesService.
 */
using Ixvanix.Common;
using Ixvanix.Requests.Notifications.WebSocket;
using Ixvanix.Services.Markets.Services;
using MediatR;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;

namespace Ixvanix.Services.Markets.Handlers
{

    public class CandlesNotificationHandlers : BaseRequestHandler,
        INotificationHandler<CandlesWebsocketUpdate>
    {
        private readonly ICandlesService _candlesService;

        public CandlesNotificationHandlers(ILogger<CandlesNotificationHandlers> logger, ICandlesService candlesService) : base(logger)
        {
            _candlesService = candlesService;
        }

        public Task Handle(CandlesWebsocketUpdate notification, CancellationToken cancellationToken)
        {
            // Returns the service task directly instead of awaiting it, so any fault reaches the
            // MediatR publisher through that task.
            return _candlesService.HandleWebSocketUpdate(notification);
        }
    }
}
