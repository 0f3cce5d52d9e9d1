/*
 * Reacts to exchange lifecycle notifications published through MediatR. When an exchange is added,
 * it has the scheduler create a markets-update job for that exchange id. When an exchange is
 * removed, it deletes that exchange's markets through the market service.
 */
using Ixvanix.Common;
using Ixvanix.Requests.Notifications.Exchanges;
using Ixvanix.Services.Markets.Extensions;
using Ixvanix.Services.Markets.Services;
using MediatR;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;

namespace Ixvanix.Services.Markets.Handlers
{
    public class MarketNotificationHandlers : BaseRequestHandler,
        INotificationHandler<ExchangeAdded>,
        INotificationHandler<ExchangeRemoved>
    {
        private readonly ISchedulerService _schedulerService;
        private readonly IMarketService _marketService;
        public MarketNotificationHandlers(ILogger<MarketNotificationHandlers> logger,
            IMarketService marketService,
            ISchedulerService schedulerService) : base(logger)
        {
            _schedulerService = schedulerService;
            _marketService = marketService;
        }

        /// <summary>
        /// Returns the scheduler's task directly so the publisher waits for job creation. This is
        /// the same call that initialization makes for each existing exchange.
        /// </summary>
        public Task Handle(ExchangeAdded notification, CancellationToken cancellationToken)
        {
            return _schedulerService.CreateUpdateMarketsJob(notification.ExchangeId);
        }

        /// <summary>
        /// This handler calls only RemoveMarkets and makes no call to the scheduler service.
        /// </summary>
        public Task Handle(ExchangeRemoved notification, CancellationToken cancellationToken)
        {
            return _marketService.RemoveMarkets(notification.ExchangeId);
        }
    }
}
