/*
 * JSON model of one balance entry: currency, balance type, and an amount that stays null when
 * absent or null in the JSON.
 */
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Huobi.Models
{
    internal class BalanceInfo
    {
        [JsonProperty("currency")]
        public string Currency { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("balance")]
        public decimal? Balance { get; set; }
    }
}
