/*
 * Maps an order's "descr" object. Every field, including price, price2 and leverage, is kept as a
 * string and must be parsed by the caller. OrderInfoObject.Descr uses this type, while
 * Result.Descr uses the smaller Descr type.
 */
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Kraken.Models
{
    internal class OrderDescription
    {
        [JsonProperty("pair")]
        public string Pair { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("ordertype")]
        public string Ordertype { get; set; }

        [JsonProperty("price")]
        public string Price { get; set; }

        [JsonProperty("price2")]
        public string Price2 { get; set; }

        [JsonProperty("leverage")]
        public string Leverage { get; set; }

        [JsonProperty("order")]
        public string Order { get; set; }

        [JsonProperty("close")]
        public string Close { get; set; }
    }
}
