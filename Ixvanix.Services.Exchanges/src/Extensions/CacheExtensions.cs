using System.Collections.Generic;
using Ixvanix.Common;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Services.Exchanges
{
    /// <summary>
    /// The exchange and ticker entries of the cache: exchanges under "Exchange_{id}", the tickers of
    /// an exchange as one list under "Ticker_{exchangeId}".
    /// </summary>
    public static class CacheExtensions
    {
        private static string ExchangeKey(string id) => $"{CacheKey.Exchange}_{id}";
        internal static string TickersKey(string exchangeId) => $"{CacheKey.Ticker}_{exchangeId}";

        public static void AddExchange(this ICacheService cache, ExchangeBase exchange) => cache.Set(ExchangeKey(exchange.Id), exchange);
        public static void UpdateExchange(this ICacheService cache, ExchangeBase exchange) => cache.Set(ExchangeKey(exchange.Id), exchange);
        public static ExchangeBase GetExchange(this ICacheService cache, string id) => cache.Get<ExchangeBase>(ExchangeKey(id));
        public static List<ExchangeBase> GetExchanges(this ICacheService cache) => cache.GetAllWithPrefix<ExchangeBase>(ExchangeKey(""));
        public static void RemoveExchange(this ICacheService cache, string id) => cache.Remove(ExchangeKey(id));

        public static List<MarketTicker> GetTickers(this ICacheService cache, string exchangeId) => cache.Get<List<MarketTicker>>(TickersKey(exchangeId));
        public static void SetTickers(this ICacheService cache, string exchangeId, List<MarketTicker> tickers) => cache.Set(TickersKey(exchangeId), tickers);
    }

    public static class ExchangeHolders
    {
        /// <summary>
        /// Drops what the cache holds of a removed exchange's tickers.
        /// </summary>
        public static void ClearTickerRelatedCaches(ICacheService cache, string exchangeId) => cache.Remove(CacheExtensions.TickersKey(exchangeId));
    }
}
