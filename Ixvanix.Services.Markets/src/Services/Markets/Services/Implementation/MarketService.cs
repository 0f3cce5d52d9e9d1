/*
 * Serves an exchange's markets from the cache and keeps that cache in step with the exchange.
 * Reads go straight to the cache. UpdateMarkets fetches the current list from the exchange API and
 * saves every market. It announces markets that are new or gone, removes the gone ones from the
 * cache, and finally signals that the exchange's markets were updated. Start-up loading runs for
 * all exchanges at once, waits at most ten seconds per exchange, and only logs any failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Common.Extensions;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.Strings.Static;
using Ixvanix.Services.Markets.Extensions;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Services.Markets.Services.Implementation
{
    public class MarketService : IMarketService
    {
        private readonly ICacheService _cache;
        private readonly IApiProvider _apiProvider;
        private readonly IExchangeRequestsService _exchangeRequests;
        private readonly ILogger<MarketService> _logger;
        private readonly ITriggerService _triggerService;

        public MarketService(ITriggerService triggerService, ICacheService cacheService, IApiProvider apiProvider, IExchangeRequestsService exchangeRequests,
            ILogger<MarketService> logger)
        {
            _cache = cacheService;
            _apiProvider = apiProvider;
            _exchangeRequests = exchangeRequests;
            _logger = logger;
            _triggerService = triggerService;
        }

        /// <summary>
        /// The cache is read synchronously, and the result is wrapped in a completed task to fit
        /// the async interface.
        /// </summary>
        public Task<List<Market>> GetMarkets(string exchangeId)
        {
            return Task.FromResult(_cache.GetMarkets(exchangeId));
        }
        public Task<Market> GetMarket(string exchangeId, string marketId)
        {
            return Task.FromResult(_cache.GetMarketById(exchangeId, marketId));
        }
        public Task<Market> GetMarketBySymbol(string exchangeId, string symbol)
        {
            return Task.FromResult(_cache.GetMarket(exchangeId, symbol));
        }

        public async Task UpdateMarkets(ExchangeBase exchange)
        {
            // The per-exchange lock serialises concurrent updates of the same exchange, so two
            // runs cannot both see a market as new and announce it twice.
            var semaphore = _cache.LockPer(exchange.Id);
            try
            {
                await semaphore.WaitAsync();
                var api = _apiProvider.Get<IExchangeDataApi>(exchange);
                var allMarkets = await api.GetMarkets();
                // The old list is read before the loop below saves any new market.
                var oldMarkets = _cache.GetMarkets(exchange.Id);

                foreach (var newMarket in allMarkets)
                {
                    _cache.SaveForMarket(newMarket);
                    // Every fetched market is saved, which refreshes existing entries, but only
                    // Ids missing from the old list raise SendMarketAdded.
                    if (oldMarkets?.FirstOrDefault(m => m.Id == newMarket.Id) != null)
                    {
                        continue;
                    }
                    await _triggerService.SendMarketAdded(newMarket);
                }
                // The old list is copied with ToList, so the loop walks that copy rather than the
                // list the cache returned while RemoveMarket runs. A market is removed only when
                // its Id is absent from the fetched list.
                foreach (var oldMarket in oldMarkets.ToList())
                {
                    if (allMarkets.FirstOrDefault(m => m.Id == oldMarket.Id) != null)
                    {
                        continue;
                    }

                    _cache.RemoveMarket(oldMarket);
                    await _triggerService.SendMarketRemoved(oldMarket);
                }
                // This is sent once per update, after all add and remove notifications, even when
                // nothing changed.
                await _triggerService.SendMarketsUpdated(exchange.Id);
            }
            finally
            {
                semaphore.Release();
            }
        }

        public async Task RemoveMarkets(string exchangeId)
        {
            // ToList takes a copy of the cache's list before any market is removed. One
            // SendMarketsRemoved follows for the whole exchange.
            var markets = _cache.GetMarkets(exchangeId).ToList();
            foreach (var market in markets)
            {
                _cache.RemoveMarket(market);
            }
            await _triggerService.SendMarketsRemoved(exchangeId);
        }

        public async Task InitializeMarketsIfNeeded()
        {
            try
            {
                var activeExchanges = await _exchangeRequests.GetExchanges();
                // All exchanges load concurrently, and each lambda catches its own errors, so one
                // failing exchange does not stop the others.
                await Task.WhenAll(activeExchanges.Select(async exchange =>
                {
                    try
                    {
                        var task = _cache.EnsureLoadedMarkets(exchange.Id);
                        var timeoutTask = Task.Delay(TimeSpan.FromSeconds(10));
                        // WhenAny only reports which task finished first. On timeout the load
                        // keeps running in the background; the method just logs and moves on.
                        if (await Task.WhenAny(task, timeoutTask) == timeoutTask)
                        {
                            _logger.LogWarning(CommonString.Failed.GetResourceValue(), exchange.Id);
                        }
                    }
                    catch (Exception e)
                    {
                        // WhenAny does not rethrow a failure of the load task, so this catch
                        // receives exceptions raised while starting the load call.
                        _logger.LogWarning(e, CommonString.Failed.GetResourceValue(), exchange.Id);
                    }
                }));
            }
            catch (Exception e)
            {
                // This catches a failure to fetch the exchange list; the method logs it and
                // returns without throwing.
                _logger.LogWarning(e, CommonString.Failed.GetResourceValue());
            }
        }

        public Task EnsureMarketsLoaded(string exchangeId)
        {
            return _cache.EnsureLoadedMarkets(exchangeId);
        }
    }
}
