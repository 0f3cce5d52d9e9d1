/*
 * Per-asset account entry as returned in the exchange's JSON and mapped through Newtonsoft
 * attributes; the monetary fields stay strings, so the exchange's decimal text is kept exactly
 * until a caller parses it.
 */
using Newtonsoft.Json;

namespace Ixvanix.Exchange.BinanceFutures.Models;

public class AssetObject
{
    [JsonProperty("asset")]
    public string Asset { get;set; }

    [JsonProperty("walletBalance")]
    public string WalletBalance { get; set; }
    
    [JsonProperty("unrealizedProfit")]
    public string UnrealizedProfit { get; set; } 
    
    [JsonProperty("marginBalance")]
    public string MarginBalance { get; set; } 
    
    [JsonProperty("maintMargin")]
    public string MaintMargin { get; set; } 
    
    [JsonProperty("initialMargin")]
    public string InitialMargin { get; set; } 
    
    [JsonProperty("positionInitialMargin")]
    public string PositionInitialMargin { get; set; } 
    
    [JsonProperty("openOrderInitialMargin")]
    public string OpenOrderInitialMargin { get; set; } 
    
    [JsonProperty("maxWithdrawAmount")]
    public string MaxWithdrawAmount { get; set; } 
    
    [JsonProperty("crossWalletBalance")]
    public string CrossWalletBalance { get; set; } 
    
    [JsonProperty("crossUnPnl")]
    public string CrossUnPnl { get; set; } 
    
    [JsonProperty("availableBalance")]
    public string AvailableBalance { get; set; } 
    
    /// <summary>
    /// The only boolean field; it is read from a JSON true or false, not from a string like the
    /// amounts.
    /// </summary>
    [JsonProperty("marginAvailable")]
    public bool MarginAvailable { get; set; } 
    
    /// <summary>
    /// Non-nullable, so a missing field leaves 0, whereas BalanceInfo declares the same field as
    /// nullable.
    /// </summary>
    [JsonProperty("updateTime")]
    public long UpdateTime { get; set; }
}
