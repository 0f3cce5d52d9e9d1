/*
 * Json.NET shape of an all-markets ticker reply: a raw status string and a list of per-symbol
 * entries. Price and volume fields are nullable decimals, so an entry whose JSON omits one or sets
 * it to null still deserializes, with that field left null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Huobi.Models
{
    /// <summary>
    /// Envelope of the all-markets ticker listing.
    /// </summary>
    class TickersResponse
    {
        /// <summary>
        /// Kept as raw text; nothing in this type checks it.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Stays null if the reply has no data field.
        /// </summary>
        [JsonProperty("data")]
        public IList<TickerInfo> Data { get; set; }
    }

    class TickerInfo
    {
        [JsonProperty("symbol")]
        public string Symbol { get; set; }

        [JsonProperty("close")]
        public decimal? Close { get; set; }

        [JsonProperty("vol")]
        public decimal? Vol { get; set; }

        [JsonProperty("low")]
        public decimal? Low { get; set; }

        [JsonProperty("high")]
        public decimal? High { get; set; }
    }
}
