/*
 * Quick-chart requests sent through MediatR: adding, getting, listing and removing items. Each
 * method builds one command or query from its arguments and returns the mediator's task.
 */
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Models.WatchItems;
using MediatR;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class WatchListRequestsService : RequestServiceBase, IWatchListRequestsService
    {
        public WatchListRequestsService(IMediator mediator) : base(mediator)
        {
        }

        public Task AddTicker(string exchangeId, string marketId, string resolution, string dialogId) =>
            Mediator.Send(new AddToQuickChartsCommand { ExchangeId = exchangeId, MarketId = marketId, Resolution = resolution, DialogId = dialogId });

        /// <summary>
        /// The tickerId argument goes into the query's Id property, and marketId into MarketId.
        /// </summary>
        public Task<QuickChartItem> Get(string marketId, string tickerId) =>
            Mediator.Send(new GetQuickChartQuery { Id = tickerId, MarketId = marketId });

        public Task<List<QuickChartItem>> GetAll(string dialogId) => Mediator.Send(new GetAllQuickChartsQuery { DialogId = dialogId });

        /// <summary>
        /// Only the ticker id is sent; no market or dialog is needed for removal.
        /// </summary>
        public Task Remove(string tickerId) => Mediator.Send(new RemoveFromQuickChartsCommand { TickerId = tickerId });
    }
}
