using Newtonsoft.Json;

namespace Ixvanix.Exchange.Binance.Models
{
    /// <summary>
    /// One entry of the 24 h ticker array; numbers stay strings as the exchange sends them.
    /// </summary>
    class TickerObject
    {
        [JsonProperty("symbol")]
        public string Symbol { get; set; }
        [JsonProperty("lastPrice")]
        public string LastPrice { get; set; }
        [JsonProperty("quoteVolume")]
        public string QuoteVolume { get; set; }
        [JsonProperty("priceChangePercent")]
        public string PriceChangePercent { get; set; }
        [JsonProperty("lowPrice")]
        public string LowPrice { get; set; }
        [JsonProperty("highPrice")]
        public string HighPrice { get; set; }
        [JsonProperty("firstId")]
        public long FirstId { get; set; }
        [JsonProperty("lastId")]
        public long LastId { get; set; }
    }
}
