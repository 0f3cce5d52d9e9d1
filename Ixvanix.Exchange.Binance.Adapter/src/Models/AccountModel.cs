/*
 * JSON shapes for the signed account response read by Api.GetAccountInfo. They hold commission
 * values, permission flags, an update time and a list of per-asset balances. Balance amounts stay
 * as the strings received, and nothing here converts them to numbers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Binance.Models
{
    class AccountInfo
    {
        [JsonProperty("makerCommission")]
        public int MakerCommission { get; set; }
        [JsonProperty("takerCommission")]
        public int TakerCommission { get; set; }
        [JsonProperty("buyerCommission")]
        public int BuyerCommission { get; set; }
        [JsonProperty("sellerCommission")]
        public int SellerCommission { get; set; }
        [JsonProperty("canTrade")]
        public bool CanTrade { get; set; }
        [JsonProperty("canWithdraw")]
        public bool CanWithdraw { get; set; }
        [JsonProperty("canDeposit")]
        public bool CanDeposit { get; set; }
        [JsonProperty("updateTime")]
        public long UpdateTime { get; set; }
        [JsonProperty("balances")]
        public IList<BalanceInfo> Balances { get; set; }
    }

    /// <summary>
    /// Each entry splits one asset's holdings into a free amount and a locked amount, both stored
    /// as text.
    /// </summary>
    class BalanceInfo
    {
        [JsonProperty("asset")]
        public string Asset { get; set; }
        [JsonProperty("free")]
        public string Free { get; set; }
        [JsonProperty("locked")]
        public string Locked { get; set; }
    }
}
