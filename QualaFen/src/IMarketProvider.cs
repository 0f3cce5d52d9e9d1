using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.App.Models;

/// <summary>
/// Markets are addressed by name; RenameMarketAsync takes the current name first and the new one
/// second.
/// </summary>
internal interface IMarketProvider
{
    Task<MarketProps> GetMarketAsync(string marketName);
    Task<List<MarketProps>> GetMarketsAsync();
    Task SetMarketEnabledAsync(string marketName, bool enabled);
    Task SetMarketTypeAsync(string marketName, string marketType);
    Task RenameMarketAsync(string marketName, string name);
}
