/*
 * Serves market lookups and startup for the markets service through MediatR. Queries for all of an
 * exchange's markets, or for one market by exchange and market id, go straight to IMarketService.
 * The wait command returns only when the service reports that exchange's markets as loaded.
 * Initialization fetches every exchange, creates an update-markets job for each, initializes
 * markets if needed, and then pushes a MarketsReady trigger, so listeners hear of it only after
 * those steps complete.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using Ixvanix.Common;
using Ixvanix.Models.Models;
using Ixvanix.Requests.Models;
using Ixvanix.Requests.Models.Markets;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.Markets.Extensions;
using Ixvanix.Services.Markets.Models;
using Ixvanix.Services.Markets.Services;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Services.Markets.Handlers
{
    public class MarketRequestHandlers : BaseRequestHandler,
        IRequestHandler<GetMarketsQuery, List<Market>>,
        IRequestHandler<InitializeMarketsServiceRequest>,
        IRequestHandler<WaitForTheMarketsToLoadCommand>,
        IRequestHandler<GetMarketQuery, Market>
    {
        private readonly IMarketService _marketService;
        private readonly IExchangeRequestsService _exchangeRequests;
        private readonly ISchedulerService _schedulerService;
        private readonly ITriggerService _triggerService;

        public MarketRequestHandlers(
            IMarketService marketService,
            IExchangeRequestsService exchangeRequests,
            ISchedulerService schedulerService,
            ITriggerService triggerService,
            ILogger<MarketRequestHandlers> logger) : base(logger)
        {
            this._marketService = marketService;
            this._exchangeRequests = exchangeRequests;
            this._schedulerService = schedulerService;
            this._triggerService = triggerService;
        }

        public async Task<List<Market>> Handle(GetMarketsQuery request, CancellationToken cancellationToken)
        {
            return await _marketService.GetMarkets(request.ExchangeId);
        }

        public async Task<Unit> Handle(InitializeMarketsServiceRequest request, CancellationToken cancellationToken)
        {
            var exchanges = await _exchangeRequests.GetExchanges();
            // Jobs are created one at a time in the order the exchanges are returned. If any
            // creation throws, the remaining exchanges get no job and MarketsReady is not pushed.
            // With no exchanges the loop is skipped and initialization still continues.
            foreach(var ex in exchanges)
            {
                await _schedulerService.CreateUpdateMarketsJob(ex.Id);
            }
            await _marketService.InitializeMarketsIfNeeded();
            // Pushed last so that consumers of MarketsReady find markets already initialized.
            await _triggerService.Push(new MarketsReady());
            return Unit.Value;
        }

        public async Task<Market> Handle(GetMarketQuery request, CancellationToken cancellationToken)
        {
            return await _marketService.GetMarket(request.ExchangeId, request.MarketId);
        }

        public async Task<Unit> Handle(WaitForTheMarketsToLoadCommand request, CancellationToken cancellationToken)
        {
            await _marketService.EnsureMarketsLoaded(request.ExchangeId);
            return Unit.Value;
        }
    }
}
