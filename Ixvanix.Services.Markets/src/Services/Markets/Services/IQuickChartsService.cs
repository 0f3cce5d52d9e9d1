/*
 * Declares the quick-chart operations: adding one for a market and resolution, listing optionally
 * by dialog, finding by market and ticker id, removing, loading into the cache and updating per
 * exchange.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Models.Models.Misc;

namespace Ixvanix.Services.Markets.Services
{
    public interface IQuickChartsService
    {
        Task Add(string exchangeId, string marketId, string resolution, string dialogId = null);
        Task<List<QuickChartItem>> GetAll(string dialogId = null);
        Task<QuickChartItem> Get(string marketId, string tickerId);
        Task Remove(string tickerId);
        Task LoadToCache();
        Task Update(string exchangeId);
    }
}
