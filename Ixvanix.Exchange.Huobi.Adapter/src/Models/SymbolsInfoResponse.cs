/*
 * Json.NET models for the symbols listing. JsonProperty maps the exchange's hyphenated field
 * names, state and API trading are kept as raw strings, and precisions and order limits are
 * nullable numbers.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Huobi.Models
{
    /// <summary>
    /// Envelope of the symbols listing.
    /// </summary>
    class SymbolsInfoResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public IList<SymbolInfo> Data { get; set; }
    }

    class SymbolInfo
    {
        [JsonProperty("base-currency")]
        public string BaseCurrency { get; set; }

        [JsonProperty("quote-currency")]
        public string QuoteCurrency { get; set; }

        /// <summary>
        /// State and ApiTrading hold the exchange's text as it arrives, so checking them means
        /// comparing strings.
        /// </summary>
        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("api-trading")]
        public string ApiTrading { get; set; }

        /// <summary>
        /// Nullable here and below, so a pair missing a precision or a limit reads as null instead
        /// of 0, which would look like a real limit.
        /// </summary>
        [JsonProperty("price-precision")]
        public int? PricePrecision { get; set; }

        [JsonProperty("amount-precision")]
        public int? AmountPrecision { get; set; }

        [JsonProperty("min-order-amt")]
        public decimal? MinOrderAmt { get; set; }

        [JsonProperty("max-order-amt")]
        public decimal? MaxOrderAmt { get; set; }

        [JsonProperty("min-order-value")]
        public decimal? MinOrderValue { get; set; }
    }
}
