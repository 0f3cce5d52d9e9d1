/*
 * JSON shapes for an account balances response, with one BalancesResponse per account holding its
 * per-currency BalanceInfo entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Poloniex.Models
{
    /// <summary>
    /// The amounts are kept as strings, so callers must parse them before doing arithmetic.
    /// </summary>
    internal class BalanceInfo
    {
        [JsonProperty("currencyId")]
        public string CurrencyId { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

        [JsonProperty("available")]
        public string Available { get; set; }

        [JsonProperty("hold")]
        public string Hold { get; set; }
    }
    
    /// <summary>
    /// JsonProperty maps the camel-case JSON names onto these properties.
    /// </summary>
    internal class BalancesResponse
    {
        [JsonProperty("accountId")]
        public string AccountId { get; set; }

        [JsonProperty("accountType")]
        public string AccountType { get; set; }
        
        [JsonProperty("balances")]
        public IList<BalanceInfo> Balances { get; set; }
    }
}
