using Newtonsoft.Json;

namespace Ixvanix.Exchange.Kraken.Models
{
    /// <summary>
    /// One pair of GET /0/public/AssetPairs (the value under its pair key).
    /// </summary>
    internal class TradePairInfo
    {
        [JsonProperty("altname")] public string Altname { get; set; }
        [JsonProperty("wsname")] public string Wsname { get; set; }
        [JsonProperty("pair_decimals")] public int PairDecimals { get; set; }
        [JsonProperty("lot_decimals")] public int LotDecimals { get; set; }
        [JsonProperty("ordermin")] public string Ordermin { get; set; }
    }
}
