/*
 * Declares the multi-chart operations: listing charts, optionally by workspace; adding one chart
 * or a preset's set; and changing a chart's interval, content, state and order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Models.Models;

namespace Ixvanix.Misc.Services
{
    public interface IMultiChartService
    {
        Task<List<MultiChartItem>> Get(string workspaceId = null);
        Task<List<ChartsPreset>> GetPresets(string exchangeId);
        Task Add(string exchangeId, string marketId, string workspaceId, string resolution = null);
        Task UpdateInterval(string chartId, string interval);
        Task UpdateContent(string chartId, string content, string senderId = null);
        Task UpdateChartState(string chartId, string state, string senderId = null);
        Task UpdateOrder(string chartId, int order);
        Task Remove(string chartId);
        /// <summary>
        /// Takes the same exchange, workspace and optional resolution as Add, but a preset code in
        /// place of a market.
        /// </summary>
        Task<int> AddFromPreset(string exchangeId, string presetCode, string workspaceId, string resolution = null);
    }
}
