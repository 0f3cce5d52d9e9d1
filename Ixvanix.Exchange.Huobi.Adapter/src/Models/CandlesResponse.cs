/*
 * Json.NET models for the kline history. Prices and volume bind directly to decimal rather than
 * staying strings, and Id is a long count of seconds.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Huobi.Models
{
    /// <summary>
    /// Envelope of the kline history; Id is the bar open time in seconds.
    /// </summary>
    class CandlesResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// A response without a data field leaves Data null, so Status is the field to check before
        /// reading the bars.
        /// </summary>
        [JsonProperty("data")]
        public IList<KlineInfo> Data { get; set; }
    }

    class KlineInfo
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("open")]
        public decimal Open { get; set; }

        [JsonProperty("close")]
        public decimal Close { get; set; }

        [JsonProperty("high")]
        public decimal High { get; set; }

        [JsonProperty("low")]
        public decimal Low { get; set; }

        [JsonProperty("vol")]
        public decimal Vol { get; set; }
    }
}
