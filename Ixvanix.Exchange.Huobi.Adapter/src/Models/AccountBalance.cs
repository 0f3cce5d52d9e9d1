/*
 * JSON model of one account's balance data: its id, type, state and the list of per-currency
 * balance entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Huobi.Models
{
    class AccountBalance
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("list")]
        public IList<BalanceInfo> List { get; set; }
    }
}
