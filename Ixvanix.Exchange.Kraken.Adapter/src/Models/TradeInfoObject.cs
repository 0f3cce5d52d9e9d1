/*
 * Deserialization target for one trade record: order and position references, pair, side, order
 * type, and price, cost, fee, volume and margin. These amounts are all kept as strings.
 */
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Kraken.Models
{
    internal class TradeInfoObject
    {
        [JsonProperty("ordertxid")]
        public string Ordertxid { get; set; }

        [JsonProperty("postxid")]
        public string Postxid { get; set; }

        [JsonProperty("pair")]
        public string Pair { get; set; }

        /// <summary>
        /// A double, so fractional seconds in the timestamp are preserved.
        /// </summary>
        [JsonProperty("time")]
        public double Time { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("ordertype")]
        public string Ordertype { get; set; }

        [JsonProperty("price")]
        public string Price { get; set; }

        [JsonProperty("cost")]
        public string Cost { get; set; }

        [JsonProperty("fee")]
        public string Fee { get; set; }

        [JsonProperty("vol")]
        public string Vol { get; set; }

        [JsonProperty("margin")]
        public string Margin { get; set; }

        [JsonProperty("misc")]
        public string Misc { get; set; }

        /// <summary>
        /// Has no JsonProperty attribute, so it binds only by Json.NET's default name matching;
        /// otherwise it stays null unless the caller sets it.
        /// </summary>
        public string Id { get; set; }
    }
}
