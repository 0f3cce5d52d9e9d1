using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.App.Models;

/// <summary>
/// Markets are addressed by id; each setter takes the market id first and the value to store
/// second.
/// </summary>
internal interface IMarketProvider
{
    Task<MarketProps> GetMarketAsync(string marketId);
    Task<List<MarketProps>> GetMarketsAsync();
    Task SetFavoriteAsync(string marketId, bool isFavorite);
    Task SetChartResolutionAsync(string marketId, string chartResolution);
    Task SetChartStateAsync(string marketId, string chartState);
}
