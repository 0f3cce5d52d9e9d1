/*
 * JSON shapes for exchange metadata: timezone, server time, exchange-level filters and a list of
 * SymbolInfo. Exchange filters stay untyped objects. Filter combines fields from several filter
 * kinds, so the fields a given FilterType lacks stay null after deserialization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Binance.Models
{
    class ExchangeInfo
    {
        [JsonProperty("timezone")]
        public string Timezone { get; set; }

        [JsonProperty("serverTime")]
        public long ServerTime { get; set; }

        [JsonProperty("exchangeFilters")]
        public IList<object> ExchangeFilters { get; set; }

        [JsonProperty("symbols")]
        public IList<SymbolInfo> Symbols { get; set; }
    }

    /// <summary>
    /// Every limit is kept as a string, so comparing limits needs explicit decimal parsing.
    /// </summary>
    class Filter
    {
        [JsonProperty("filterType")]
        public string FilterType { get; set; }
        [JsonProperty("minPrice")]
        public string MinPrice { get; set; }
        [JsonProperty("maxPrice")]
        public string MaxPrice{ get; set; }
        [JsonProperty("tickSize")]
        public string TickSize { get; set; }
        [JsonProperty("minQty")]
        public string MinQty { get; set; }
        [JsonProperty("maxQty")]
        public string MaxQty { get; set; }
        [JsonProperty("stepSize")]
        public string StepSize { get; set; }
        [JsonProperty("minNotional")]
        public string MinNotional { get; set; }
    }
}
