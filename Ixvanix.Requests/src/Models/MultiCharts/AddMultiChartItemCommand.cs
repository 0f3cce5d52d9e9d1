/*
 * MediatR command with no reply describing one chart item: exchange, market, workspace and an
 * optional resolution, all publicly settable.
 */
using MediatR;

namespace Ixvanix.Requests.Models.MultiCharts
{
    public class AddMultiChartItemCommand : IRequest
    {
        public string ExchangeId { get; set; }
        public string MarketId { get; set; }
        public string Resolution { get; set; }
        public string WorkspaceId { get; set; }

        /// <summary>
        /// The constructor takes workspace before resolution, unlike the property order; resolution
        /// is null when the caller omits it.
        /// </summary>
        public AddMultiChartItemCommand(string exchangeId, string marketId, string workspaceId, string resolution = null)
        {
            ExchangeId = exchangeId;
            MarketId = marketId;
            WorkspaceId = workspaceId;
            Resolution = resolution;
        }
    }
}
