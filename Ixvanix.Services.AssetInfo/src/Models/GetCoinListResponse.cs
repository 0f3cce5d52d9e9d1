using System.Collections.Generic;
using Ixvanix.Common;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models.AssetInfo;

namespace Ixvanix.Services.AssetInfo.Models
{
    /// <summary>
    /// Coin list as served (and as shipped in Files/CoinList.json): the coins and the time it was made.
    /// </summary>
    public class GetCoinListResponse
    {
        public List<CoinInfo> Items { get; set; }
        public long Timestamp { get; set; }
    }

    /// <summary>
    /// The timestamp of the last coin list received, kept in the cache.
    /// </summary>
    public static class CoinListCacheExtensions
    {
        public static long GetCoinListTimestamp(this ICacheService cache) => cache.Get<long>(CacheKey.CoinInfoTimeStamp.ToString());
        public static void SetCoinListTimestamp(this ICacheService cache, long timestamp) => cache.Set(CacheKey.CoinInfoTimeStamp.ToString(), timestamp);
    }
}
