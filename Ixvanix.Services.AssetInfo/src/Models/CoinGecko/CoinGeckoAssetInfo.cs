/*
 * Maps the parts of CoinGecko's coin-details JSON that the service reads, matched by Newtonsoft
 * property names. Each number is nullable, so a missing or null field comes back as null instead
 * of zero.
 */
using Newtonsoft.Json;

namespace Ixvanix.Services.AssetInfo.Models.CoinGecko
{
    /// <summary>
    /// The fields read from CoinGecko's coin details (/coins/{id}).
    /// </summary>
    public class CoinGeckoAssetInfo
    {
        [JsonProperty("market_cap_rank")] public int? MarketCapRank { get; set; }
        /// <summary>
        /// Kept as the raw text of the reply and not parsed into a date.
        /// </summary>
        [JsonProperty("genesis_date")] public string GenesisDate { get; set; }
        [JsonProperty("market_data")] public CoinGeckoMarketData MarketData { get; set; }
    }

    public class CoinGeckoMarketData
    {
        [JsonProperty("total_supply")] public long? TotalSupply { get; set; }
        [JsonProperty("circulating_supply")] public long? CirculatingSupply { get; set; }
        [JsonProperty("market_cap")] public CoinGeckoCurrencyValue MarketCap { get; set; }
    }

    public class CoinGeckoCurrencyValue
    {
        [JsonProperty("usd")] public double? Usd { get; set; }
    }
}
