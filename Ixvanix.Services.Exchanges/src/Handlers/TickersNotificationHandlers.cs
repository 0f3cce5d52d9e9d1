/*
 * Starts or tears down ticker tracking in response to exchange lifecycle notifications published
 * through MediatR. Adding an exchange initializes its tickers. Removing one cancels its scheduled
 * ticker-update job, then clears the ticker caches for that exchange id. When markets become
 * ready, it fetches every known exchange and initializes tickers for each in turn. The class holds
 * no state of its own and only forwards exchange ids to the injected services.
 */
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Requests.Notifications.Exchanges;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.Exchanges.Extensions;
using Ixvanix.Services.Exchanges.Services;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Services.Exchanges.Handlers
{
    public class TickersNotificationHandlers : BaseRequestHandler,
        INotificationHandler<ExchangeAdded>,
        INotificationHandler<ExchangeRemoved>,
        INotificationHandler<MarketsReady>
    {
        private readonly ISchedulerService schedulerService;
        private readonly ICacheService cacheService;
        private readonly IExchangeRequestsService exchangeRequests;
        private readonly ITickerService tickerService;
        
        public TickersNotificationHandlers(ISchedulerService schedulerService, 
                                          ICacheService cacheService, 
                                          IExchangeRequestsService exchangeRequests, 
                                          ILogger<TickersNotificationHandlers> logger, 
                                          ITickerService tickerService) : base(logger)
        {
            this.schedulerService = schedulerService;
            this.cacheService = cacheService;
            this.exchangeRequests = exchangeRequests;
            this.tickerService = tickerService;
        }

        public async Task Handle(ExchangeAdded notification, CancellationToken cancellationToken)
        {
            await tickerService.Init(notification.ExchangeId);
        }
        
        public async Task Handle(ExchangeRemoved notification, CancellationToken cancellationToken)
        {
            // The recurring update is cancelled before the caches are cleared, so the two steps
            // run in that order for the removed exchange id.
            await schedulerService.CancelUpdateTickersJob(notification.ExchangeId);
            ExchangeHolders.ClearTickerRelatedCaches(cacheService, notification.ExchangeId);
        }
        
        public async Task Handle(MarketsReady notification, CancellationToken cancellationToken)
        {
            // If the returned list is empty, no ticker initialization happens.
            var exchanges = await exchangeRequests.GetExchanges();

            // Each Init is awaited in turn, not run in parallel. If one Init throws, the exception
            // leaves the loop and the remaining exchanges are not initialized.
            foreach (var exchange in exchanges)
                await tickerService.Init(exchange.Id);
        }
    }
}
