/*
 * MediatR query answered with a List of QuickChartItem; DialogId, settable after construction, is
 * its only input.
 */
using System.Collections.Generic;
using Ixvanix.Models.Models.Misc;
using MediatR;

namespace Ixvanix.Requests.Models.WatchItems
{
    public class GetAllQuickChartsQuery : IRequest<List<QuickChartItem>>
    {
        public GetAllQuickChartsQuery()
        {
        }

        public string DialogId { get; set; }
    }
}
