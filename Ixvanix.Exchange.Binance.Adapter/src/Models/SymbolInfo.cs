/*
 * Json.NET binds each property to the exchange's camelCase field name through JsonProperty; fields
 * missing from the response leave their defaults.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Binance.Models
{
    /// <summary>
    /// One pair of the exchange info response.
    /// </summary>
    class SymbolInfo
    {
        [JsonProperty("symbol")]
        public string Symbol { get; set; }
        /// <summary>
        /// The status is kept as the raw string; BinanceConstants.TRADING holds the value used for
        /// a tradable pair.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("baseAsset")]
        public string BaseAsset { get; set; }
        [JsonProperty("quoteAsset")]
        public string QuoteAsset { get; set; }
        /// <summary>
        /// Nullable, so a missing flag reads as null rather than false.
        /// </summary>
        [JsonProperty("isSpotTradingAllowed")]
        public bool? IsSpotTradingAllowed { get; set; }
        [JsonProperty("filters")]
        public IList<Filter> Filters { get; set; }
    }
}
