using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Misc;

namespace Ixvanix.Services.Markets
{
    /// <summary>
    /// The markets, candle and quick-chart entries of the cache. Keys are "{CacheKey}_{part}_{part}";
    /// a market is kept under "Market_{exchangeId}_{marketId}".
    /// </summary>
    public static class CacheExtensions
    {
        private static readonly object Sync = new object();

        private static string Key(CacheKey key, params object[] parts) => key + "_" + string.Join("_", parts);

        private static T GetOrAddLocked<T>(ICacheService cache, string key, Func<T> create)
        {
            lock (Sync)
                return cache.GetOrAdd(key, create);
        }

        // Markets
        public static List<Market> GetMarkets(this ICacheService cache, string exchangeId) => cache.GetAllWithPrefix<Market>(Key(CacheKey.Market, exchangeId, ""));
        public static Market GetMarketById(this ICacheService cache, string exchangeId, string marketId) => cache.Get<Market>(Key(CacheKey.Market, exchangeId, marketId));

        /// <summary>
        /// By the symbol an exchange's socket gives: the market's Symbol or its exchange spelling.
        /// </summary>
        public static Market GetMarket(this ICacheService cache, string exchangeId, string symbol) =>
            cache.GetMarkets(exchangeId).FirstOrDefault(x => string.Equals(x.Symbol, symbol, StringComparison.OrdinalIgnoreCase) || string.Equals(x.OriginalSymbol, symbol, StringComparison.OrdinalIgnoreCase));

        public static void SaveForMarket(this ICacheService cache, Market market) => cache.Set(Key(CacheKey.Market, market.ExchangeId, market.Id), market);
        public static void RemoveMarket(this ICacheService cache, Market market) => cache.Remove(Key(CacheKey.Market, market.ExchangeId, market.Id));

        /// <summary>
        /// Completes once the exchange has markets in the cache, or after 30 s.
        /// </summary>
        public static Task EnsureLoadedMarkets(this ICacheService cache, string exchangeId) => cache.WaitForUpdated(Key(CacheKey.Market, exchangeId, ""));

        public static SemaphoreSlim LockPer(this ICacheService cache, string exchangeId) => GetOrAddLocked(cache, Key(CacheKey.MarketsUpdateSyncLock, exchangeId), () => new SemaphoreSlim(1));

        // Candles: the live (last streamed) candle of a market and resolution, and when it came.
        public static void UpdateCandle(this ICacheService cache, string marketId, string resolution, CandleInfo candle)
        {
            cache.Set(Key(CacheKey.CandleUpdate, marketId, resolution), candle);
            cache.Set(Key(CacheKey.CandleUpdateTime, marketId, resolution), DateTime.Now);
        }

        public static DateTime GetLiveCandleUpdateTime(this ICacheService cache, string marketId, string resolution) =>
            cache.Exists(Key(CacheKey.CandleUpdateTime, marketId, resolution)) ? cache.Get<DateTime>(Key(CacheKey.CandleUpdateTime, marketId, resolution)) : DateTime.MinValue;

        /// <summary>
        /// The live candle if it is the one opened at the given time, else null.
        /// </summary>
        public static CandleInfo GetLiveCandle(this ICacheService cache, string marketId, string resolution, long time)
        {
            var candle = cache.Get<CandleInfo>(Key(CacheKey.CandleUpdate, marketId, resolution));
            return candle?.Time == time ? candle : null;
        }

        /// <summary>
        /// Drops the mark of a candle set known to be empty, once a candle arrives for it.
        /// </summary>
        public static void RemoveEmptyCandlesSetCache(this ICacheService cache, string marketId, string resolution) => cache.Remove(Key(CacheKey.CandleUpdate, marketId, resolution, "Empty"));

        /// <summary>
        /// Counts the registrations for updates of one market and resolution; returns the new count.
        /// </summary>
        public static int RegisterCandlesResolution(this ICacheService cache, string exchangeId, string marketId, string resolution) => CountCandlesRegistrations(cache, Key(CacheKey.CandlesSubscriptionHandler, exchangeId, marketId, resolution), 1);
        public static int UnregisterCandlesResolution(this ICacheService cache, string exchangeId, string marketId, string resolution) => CountCandlesRegistrations(cache, Key(CacheKey.CandlesSubscriptionHandler, exchangeId, marketId, resolution), -1);

        private static int CountCandlesRegistrations(ICacheService cache, string key, int change)
        {
            lock (Sync)
            {
                var count = Math.Max(0, cache.Get<int>(key) + change);
                cache.Set(key, count);
                return count;
            }
        }

        public static SemaphoreSlim GetCandlesSemaphore(this ICacheService cache, string marketId, string resolution) => GetOrAddLocked(cache, Key(CacheKey.CandleUpdateSyncLock, marketId, resolution), () => new SemaphoreSlim(1));
        public static bool IsCandlesTableCreated(this ICacheService cache, string marketId, string resolution) => cache.Exists(Key(CacheKey.CandleStorageInitialized, marketId, resolution));
        public static void SetCandlesTableCreated(this ICacheService cache, string marketId, string resolution) => cache.Set(Key(CacheKey.CandleStorageInitialized, marketId, resolution), true);

        // Quick charts, under "QuickChart_{marketId}_{tickerId}".
        private const string QuickChartPrefix = "QuickChart_";
        public static void Add(this ICacheService cache, QuickChartItem item) => cache.Set(QuickChartPrefix + item.MarketId + "_" + item.TickerId, item);
        public static List<QuickChartItem> GetAll(this ICacheService cache) => cache.GetAllWithPrefix<QuickChartItem>(QuickChartPrefix);
        public static QuickChartItem Get(this ICacheService cache, string marketId, string tickerId) => cache.Get<QuickChartItem>(QuickChartPrefix + marketId + "_" + tickerId);
        public static void Remove(this ICacheService cache, string marketId, string tickerId) => cache.Remove(QuickChartPrefix + marketId + "_" + tickerId);
    }
}
