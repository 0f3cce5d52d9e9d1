/*
 * MediatR notification carrying one MultiChartItem object, null until set.
 */
using Ixvanix.Models.Models;
using MediatR;

namespace Ixvanix.Requests.Notifications.MultiCharts
{
    public class MultiChartItemAdded : INotification
    {
        public MultiChartItemAdded()
        {
        }

        public MultiChartItem Item { get; set; }
    }
}
