/*
 * Routes the quick-chart requests sent through MediatR to the injected quick-chart service, one
 * Handle method per request type. The two queries return the service's task directly. The
 * initialize, add and remove commands await the service call and then return MediatR's empty Unit
 * result. Sending the initialize request loads the service's cache.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.Misc.Models;
using Ixvanix.Misc.Services;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Models.WatchItems;
using MediatR;
using Ixvanix.Common;
using Ixvanix.Services.Markets.Jobs;
using Ixvanix.Services.Markets.Services;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Misc.Handlers
{
    public class QuickChartsRequestHandler :
        BaseRequestHandler,
        IRequestHandler<InitializeWatchListService>,
        IRequestHandler<GetAllQuickChartsQuery, List<QuickChartItem>>,
        IRequestHandler<GetQuickChartQuery, QuickChartItem>,
        IRequestHandler<AddToQuickChartsCommand>,
        IRequestHandler<RemoveFromQuickChartsCommand>
    {
        private readonly IQuickChartsService quickChartsService;

        public QuickChartsRequestHandler(IQuickChartsService quickChartsService, ILogger<QuickChartsRequestHandler> logger) : base(logger)
        {
            this.quickChartsService = quickChartsService;
        }

        /// <summary>
        /// Handles the marker request by awaiting the cache load, so the send completes only after
        /// loading has finished.
        /// </summary>
        public async Task<Unit> Handle(InitializeWatchListService request, CancellationToken cancellationToken)
        {
            await quickChartsService.LoadToCache();
            return Unit.Value;
        }

        /// <summary>
        /// The request's dialog id is the only value passed on, and the service's task is returned
        /// as is rather than awaited.
        /// </summary>
        public Task<List<QuickChartItem>> Handle(GetAllQuickChartsQuery request, CancellationToken cancellationToken)
        {
            return quickChartsService.GetAll(request.DialogId);
        }

        public Task<QuickChartItem> Handle(GetQuickChartQuery request, CancellationToken cancellationToken)
        {
            return quickChartsService.Get(request.MarketId, request.Id);
        }
        
        /// <summary>
        /// Passes exchange id, market id, resolution and dialog id to the service in that
        /// positional order.
        /// </summary>
        public async Task<Unit> Handle(AddToQuickChartsCommand request, CancellationToken cancellationToken)
        {
            await quickChartsService.Add(request.ExchangeId, request.MarketId, request.Resolution, request.DialogId);
            return Unit.Value;
        }

        public async Task<Unit> Handle(RemoveFromQuickChartsCommand request, CancellationToken cancellationToken)
        {
            await quickChartsService.Remove(request.TickerId);
            return Unit.Value;
        }
    }
}
