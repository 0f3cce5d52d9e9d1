/*
 * JSON model of one entry in an accounts listing: a numeric id plus type, subtype and state
 * strings.
 */
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Huobi.Models
{
    class AccountInfo
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("subtype")]
        public string Subtype { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }
    }
}
