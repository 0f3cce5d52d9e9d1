/*
 * Builds the cache keys for coin and extended coin entries and raises the event for a newly added
 * coin, so every reader and writer of a coin uses one key shape.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models.AssetInfo;
using Ixvanix.Requests.Notifications.CoinInfo;

namespace Ixvanix.Services.AssetInfo.Extensions
{
    /// <summary>
    /// Coin entries of the cache: "CoinInfo_{provider}_{symbol}" and extended info "ExtendedCoinInfo_{symbol}".
    /// </summary>
    public static class CacheExtensions
    {
        /// <summary>
        /// The trailing underscore keeps the prefix scan in GetAllInfo off other keys that start
        /// with "CoinInfo", such as the coin list timestamp key.
        /// </summary>
        private static readonly string CoinPrefix = $"{CacheKey.CoinInfo}_";

        public static CoinInfo GetCoinInfo(this ICacheService cache, string symbol, string provider) => cache.Get<CoinInfo>($"{CoinPrefix}{provider}_{symbol}");
        /// <summary>
        /// The key comes from info.Symbol, so the coin is read back with that same symbol and
        /// provider; provider "CoinGecko" and symbol "BTC" give the key "CoinInfo_CoinGecko_BTC".
        /// </summary>
        public static void SetCoinInfo(this ICacheService cache, CoinInfo info, string provider) => cache.Set($"{CoinPrefix}{provider}_{info.Symbol}", info);
        public static List<CoinInfo> GetAllInfo(this ICacheService cache) => cache.GetAllWithPrefix<CoinInfo>(CoinPrefix);
        public static ExtendedAssetInfo GetAssetInfo(this ICacheService cache, string symbol) => cache.Get<ExtendedAssetInfo>($"{CacheKey.ExtendedCoinInfo}_{symbol}");
        public static void SetAssetInfo(this ICacheService cache, ExtendedAssetInfo info) => cache.Set($"{CacheKey.ExtendedCoinInfo}_{info.Symbol}", info);
    }

    public static class TriggerExtensions
    {
        public static Task RaiseCoinInfoAdded(this ITriggerService triggerService, string symbol) => triggerService.Push(new CoinInfoAdded { Symbol = symbol });
    }
}
