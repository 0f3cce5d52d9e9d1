/*
 * Loads an exchange's tickers through its data API, gives each ticker its market's id and symbols
 * by matching normalized symbols, and stores the whole list under the exchange's ticker key.
 * UpdateTickers is the scheduled path. It loads, passes the tickers to the market-limits requests,
 * and only then raises TickersUpdated, so anyone reacting to the event finds the cache already
 * refreshed. Reads use the cache and load only on a miss, and every load first waits for the
 * exchange's markets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.Exchanges.Extensions;

namespace Ixvanix.Services.Exchanges.Services.Implementation
{
    /// <summary>
    /// Tickers of each exchange: fetched every 15 s by UpdateTickersJob and kept in the cache as one
    /// list per exchange; every update refreshes the market limits and raises TickersUpdated.
    /// </summary>
    public class TickerService : ITickerService
    {
        private readonly ICacheService _cache;
        private readonly IApiProvider _apiProvider;
        private readonly ISchedulerService _scheduler;
        private readonly ITriggerService _triggerService;
        private readonly IExchangeService _exchangeService;
        private readonly IMarketRequestsService _marketRequests;
        private readonly IMarketLimitsRequestsService _marketLimitsRequests;

        public TickerService(ICacheService cache, IApiProvider apiProvider, ISchedulerService scheduler, ITriggerService triggerService,
            IExchangeService exchangeService, IMarketRequestsService marketRequests, IMarketLimitsRequestsService marketLimitsRequests)
        {
            _cache = cache;
            _apiProvider = apiProvider;
            _scheduler = scheduler;
            _triggerService = triggerService;
            _exchangeService = exchangeService;
            _marketRequests = marketRequests;
            _marketLimitsRequests = marketLimitsRequests;
        }

        /// <summary>
        /// Only schedules the job and fetches nothing, so the cache stays empty until the job runs
        /// or GetTickers misses.
        /// </summary>
        public Task Init(string exchangeId) => _scheduler.CreateUpdateTickersJob(exchangeId);

        public async Task UpdateTickers(ExchangeBase exchange)
        {
            var tickers = await Load(exchange);
            await _marketLimitsRequests.UpdateFromTickers(exchange.Id, tickers);
            await _triggerService.RaiseTickersUpdated(exchange.Id);
        }

        /// <summary>
        /// A cache miss (null) calls Load, which also stores the result. A cached empty list counts
        /// as a hit and is returned as it is.
        /// </summary>
        public async Task<List<MarketTicker>> GetTickers(ExchangeBase exchange) => _cache.GetTickers(exchange.Id) ?? await Load(exchange);

        public async Task<MarketTicker> GetTicker(string exchangeId, string quoteSymbol, string baseSymbol)
        {
            var exchange = await _exchangeService.Get(exchangeId);
            // An unknown exchange returns null here instead of reaching GetTickers, which needs
            // exchange.Id.
            if (exchange == null)
                return null;

            // Both symbols must match exactly, case included, and the first hit wins. A ticker
            // that Load could not match keeps the symbols it came with.
            return (await GetTickers(exchange)).FirstOrDefault(x => x.QuoteSymbol == quoteSymbol && x.BaseSymbol == baseSymbol);
        }

        /// <summary>
        /// A synchronous cache check wrapped in a task. An empty cached list still counts as having
        /// tickers.
        /// </summary>
        public Task<bool> HasTickers(string exchangeId) => Task.FromResult(_cache.GetTickers(exchangeId) != null);

        /// <summary>
        /// Waits on the same key that Load writes with SetTickers.
        /// </summary>
        public Task WaitForTheTickersToLoad(string exchangeId) => _cache.WaitForUpdated(CacheExtensions.TickersKey(exchangeId));

        public async Task RegisterForTickerStream(string exchangeId)
        {
            // Only some exchanges stream tickers; for the others the provider gives null.
            var api = _apiProvider.Get<ITickerStreamApi>(await _exchangeService.Get(exchangeId));
            if (api != null)
                await api.SubscribeForTickerStream();
        }

        public async Task UnregisterFromTickerStream(string exchangeId)
        {
            var api = _apiProvider.Get<ITickerStreamApi>(await _exchangeService.Get(exchangeId));
            if (api != null)
                await api.UnsubscribeFromTickerStream();
        }

        private async Task<List<MarketTicker>> Load(ExchangeBase exchange)
        {
            // Tickers are matched to markets, so the exchange's markets must be in first.
            await _marketRequests.WaitForTheMarketsToLoad(exchange.Id);
            var markets = await _marketRequests.GetMarkets(exchange.Id);
            var tickers = await _apiProvider.Get<IExchangeDataApi>(exchange).GetAllTickers(markets);

            // The plug-ins name each ticker by the exchange's own symbol; its market gives it the
            // market id and the symbols the other services match tickers by.
            var bySymbol = markets.GroupBy(m => Plain(m.RawSymbol ?? m.OriginalSymbol)).ToDictionary(g => g.Key, g => g.First());
            // Markets that share a normalized symbol collapse to the first one, so only that
            // market can be matched.
            foreach (var ticker in tickers)
            {
                // Unmatched tickers are skipped here but stay in the list and are cached without a
                // market id. Example: market "btc_usdt" and ticker "BTC-USDT" both normalize to
                // "BTCUSDT" and match.
                if (!bySymbol.TryGetValue(Plain(ticker.RawSymbol), out var market))
                    continue;
                ticker.MarketId = market.Id;
                ticker.BaseSymbol = market.BaseSymbol;
                ticker.QuoteSymbol = market.QuoteSymbol;
            }

            _cache.SetTickers(exchange.Id, tickers);
            return tickers;
        }

        /// <summary>
        /// Strips '-', '_' and '/' and upper-cases the rest; a null symbol is treated as empty text
        /// instead of throwing.
        /// </summary>
        private static string Plain(string symbol) => (symbol ?? "").Replace("-", "").Replace("_", "").Replace("/", "").ToUpperInvariant();
    }
}
