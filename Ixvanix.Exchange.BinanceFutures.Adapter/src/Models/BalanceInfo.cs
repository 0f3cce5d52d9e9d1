/*
 * Balance row for one asset, deserialized from the exchange's JSON via Newtonsoft, with the
 * amounts kept as strings so their decimal text is unchanged.
 */
using Newtonsoft.Json;

namespace Ixvanix.Exchange.BinanceFutures.Models;

public class BalanceInfo
{
    [JsonProperty("accountAlias")]
    public string AccountAlias {get;set;}
    
    [JsonProperty("asset")]
    public string Asset {get;set;}

    [JsonProperty("balance")]
    public string Balance {get;set;}
    
    [JsonProperty("crossWalletBalance")]
    public string CrossWalletBalance {get;set;}
    
    [JsonProperty("crossUnPnl")]
    public string CrossUnPnl {get;set;}
    
    [JsonProperty("availableBalance")]
    public string AvailableBalance {get;set;}
    
    [JsonProperty("maxWithdrawAmount")]
    public string MaxWithdrawAmount {get;set;}
    
    [JsonProperty("marginAvailable")]
    public bool MarginAvailable {get;set;}
    
    /// <summary>
    /// Nullable, so an absent or null updateTime deserializes to null rather than 0.
    /// </summary>
    [JsonProperty("updateTime")]
    public long? UpdateTime {get;set;}
}
