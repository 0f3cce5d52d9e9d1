/*
 * Fills in a missing price precision on an exchange's markets, using recent tickers.
 * UpdateFromTickers groups the tickers by quote symbol and takes the largest precision found in
 * each group. It then gives that value to every market with the same quote symbol that has no
 * PricePrecision yet. Each market it changes is saved to the cache and announced through the
 * trigger service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Common.Extensions;
using Ixvanix.Models.Models;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.Markets.Extensions;

namespace Ixvanix.Services.Markets.Services.Implementation
{
    public class MarketLimitsService : IMarketLimitsService
    {
        /// <summary>
        /// Holds the precision derived for one quote symbol; Precision is null when no ticker in
        /// the group produced one.
        /// </summary>
        private class PrecisionInfo
        {
            public string QuoteSymbol { get; set; }
            public int? Precision { get; set; }
        }

        private readonly ICacheService _cacheService;
        private readonly IMarketRequestsService _marketRequests;
        private readonly ITriggerService _triggerService;

        public MarketLimitsService(ITriggerService triggerService, IMarketRequestsService marketRequestsService, ICacheService cacheService)
        {
            _cacheService = cacheService;
            _triggerService = triggerService;
            _marketRequests = marketRequestsService;
        }

        public async Task UpdateFromTickers(string exchangeId, List<MarketTicker> tickers)
        {
            try
            {
                var markets = await _marketRequests.GetMarkets(exchangeId);
                // Max over nullable ints skips nulls, so a group yielding 2, 4 and null gives 4,
                // and an all-null group gives null.
                var allInfo = tickers.GroupBy(t => t.QuoteSymbol).Select(g => new PrecisionInfo
                {
                    QuoteSymbol = g.Key,
                    Precision = g.Max(t => t.Price?.GetDecimalPlaces())
                }).ToList();

                foreach (var market in markets)
                {
                    // A market without Limits gets a fresh object, which is attached to the market
                    // only if a precision is actually written.
                    var limits = market.Limits ?? new MarketLimitsInfo();
                    if (!limits.LotPrecision.HasValue || !limits.PricePrecision.HasValue)
                    {
                        var info = allInfo.FirstOrDefault(i => i.QuoteSymbol == market.QuoteSymbol);
                        // PricePrecision is null here, so the inequality only passes when
                        // info.Precision has a value; a null derived precision therefore never
                        // causes a save or notification.
                        if (info != null && !limits.PricePrecision.HasValue && limits.PricePrecision != info.Precision)
                        {
                            limits.PricePrecision = info.Precision;
                            market.Limits = limits;

                            // The cache is written before the notification, so listeners that
                            // re-read the market see the new precision.
                            _cacheService.SaveForMarket(market);
                            await _triggerService.SendMarketInfoUpdated(market);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is written to the console and then rethrown unchanged, so callers
                // still see the failure.
                Console.WriteLine(e);
                throw;
            }
        }
    }
}
