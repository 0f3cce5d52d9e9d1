/*
 * JSON envelope of a balance response: the status string plus one AccountBalance under data.
 */
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Huobi.Models
{
    class AccountBalanceResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public AccountBalance Data { get; set; }
    }
}
