/*
 * Holds the "asks" and "bids" lists, where each level is an untyped object array that callers
 * index and convert themselves.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Kraken.Models
{
    internal class MarketOrders
    {
        [JsonProperty("asks")]
        public IList<object[]> Asks { get; set; }
        [JsonProperty("bids")]
        public IList<object[]> Bids { get; set; }
    }
}
