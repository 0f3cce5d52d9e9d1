/*
 * Keeps a list of market charts, each tied to an exchange, a market and a resolution, and
 * optionally owned by a dialog. Items are written to storage and mirrored in the cache, while
 * GetAll and Get read only from the cache. LoadToCache must run first so the cache holds the
 * stored items. Add and Remove change storage and cache together and then send a trigger. Update
 * copies current ticker prices onto the charts of one exchange and sends a trigger for each one
 * changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Common.SDK;
using Ixvanix.Common.Storage;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.Markets.Extensions;
using Polly;

namespace Ixvanix.Services.Markets.Services.Implementation
{
    public class QuickChartService : IQuickChartsService
    {
        private readonly IStorageService _storageService;

        private readonly IMarketRequestsService _marketRequestsService;

        private readonly ITriggerService _triggerService;

        private readonly ICacheService _cacheService;

        private readonly ITickerRequestService _tickerRequestService;

        private readonly IExchangeRequestsService _exchangeRequestsService;

        public QuickChartService(IStorageService storageService,
            IMarketRequestsService marketRequestsService,
            ITriggerService triggerService,
            IMarketService marketService,
            ICacheService cacheService,
            ITickerRequestService tickerRequestService,
            IExchangeRequestsService exchangeRequestsService)
        {
            _storageService = storageService;
            _marketRequestsService = marketRequestsService;
            _triggerService = triggerService;
            _cacheService = cacheService;
            _tickerRequestService = tickerRequestService;
            _exchangeRequestsService = exchangeRequestsService;
        }

        public async Task Add(string exchangeId, string marketId, string resolution, string dialogId = null)
        {
            var market = await _marketRequestsService.GetMarket(marketId, exchangeId).ConfigureAwait(false);

            var exchange = await _exchangeRequestsService.Get(exchangeId).ConfigureAwait(false);
            
            // TickerId is a fresh GUID, so every added item gets its own id even when its market
            // and resolution repeat.
            var quickItem = new QuickChartItem
            {
                TickerId = System.Guid.NewGuid().ToString(),
                MarketId = marketId,
                ExchangeId = exchangeId,
                BaseSymbol = market.BaseSymbol,
                QuoteSymbol = market.QuoteSymbol,
                Resolution = resolution,
                ExchangeName = exchange.GetName(),
                OwnerDialogId = dialogId
            };

            // GetAll is called without a dialog id, so the duplicate check spans items of every
            // dialog. For example, adding market X at "1h" twice on the same exchange throws, even
            // from different dialogs. The match uses the exchange name, not ExchangeId.
            var items = await GetAll();

            if (items.Any(l => l.MarketId == marketId && l.Resolution == resolution && l.ExchangeName == exchange.GetName()))
            {
                throw new System.Exception("Another market with the same configuration has already been added");
            }
         
            // Storage is written before the cache and the trigger, so if the trigger fails the
            // item is still saved and cached.
            _storageService.AddToWatchList(quickItem);

            _cacheService.Add(quickItem);

            await _triggerService.SendQuickChartItemAdded(quickItem.TickerId, quickItem.MarketId, dialogId).ConfigureAwait(false);
        }

        public Task<List<QuickChartItem>> GetAll(string dialogId = null)
        {
            var charts = _cacheService.GetAll();

            // A null or empty dialogId returns every cached item, not only those without an owner.
            if (!string.IsNullOrEmpty(dialogId))
            {
                return Task.FromResult(charts.Where(l => l.OwnerDialogId == dialogId).ToList());
            }
            
            return Task.FromResult(charts);
        }

        public Task<QuickChartItem> Get(string marketId, string tickerId)
        {
            return Task.FromResult(_cacheService.Get(marketId, tickerId));
        }

        public async Task Remove(string tickerId)
        {
            // The item is looked up in storage, not the cache, because its MarketId is needed to
            // build the cache key used below.
            var quickChartItem = _storageService.GetWatchListItem(tickerId);
            
            _storageService.RemoveFromWatchList(quickChartItem.TickerId);
            
            _cacheService.Remove(quickChartItem.MarketId, quickChartItem.TickerId);
            
            await _triggerService.SendWatchListItemRemoved(tickerId);
        }

        public Task LoadToCache()
        {
            var watchList = _storageService.GetWatchList();

            foreach (var quickChartItem in watchList)
            {
                
                // Items owned by a dialog are deleted from storage here rather than cached. As a
                // result, only ownerless charts survive a reload.
                if(quickChartItem.OwnerDialogId != null)
                {
                    _storageService.RemoveFromWatchList(quickChartItem.TickerId);
                }
                else
                {
                    _cacheService.Add(quickChartItem);
                }
            }
            
            return Task.CompletedTask;
        }

        public async Task Update(string exchangeId)
        {
            var charts = await GetAll();

            var filteredCharts = charts.Where(l=>l.ExchangeId == exchangeId).ToList();

            // The ticker request is made only when this exchange has at least one chart.
            if (filteredCharts.Any())
            {
                var tickers = await _tickerRequestService.GetAll(exchangeId);

                // This is an inner join on MarketId. Charts with no matching ticker are left
                // unchanged. If two charts share a market, for example at "1h" and "1d", both get
                // that ticker's price. If a market has two tickers, its chart is updated and
                // reported twice, and the last price wins.
                var joinedList = filteredCharts.Join(tickers, m => m.MarketId, m => m.MarketId, (chart, ticker) => new TickerPair
                    {
                        Chart = chart, Ticker = ticker
                    });

                foreach (var joined in joinedList)
                {
                    // This sets Price on the item objects that GetAll returned, and then sends
                    // each updated chart one at a time.
                    joined.Chart.Price = joined.Ticker.Price;
                    
                    await _triggerService.SendWatchListItemUpdated(joined.Chart);
                }
            }
        }

        /// <summary>
        /// Holds one joined chart and ticker pair while Update runs.
        /// </summary>
        private class TickerPair
        {
            public QuickChartItem Chart { get; set; }
            
            public MarketTicker Ticker { get; set; }
        }
    }
}
