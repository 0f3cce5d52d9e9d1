/*
 * MediatR query answered with a single QuickChartItem, chosen by the Id and MarketId strings it
 * carries.
 */
using Ixvanix.Models.Models.Misc;
using MediatR;

namespace Ixvanix.Requests.Models.WatchItems
{
    public class GetQuickChartQuery : IRequest<QuickChartItem>
    {
        public GetQuickChartQuery()
        {
        }

        public string Id { get; set; }
        public string MarketId { get; set; }
    }
}
