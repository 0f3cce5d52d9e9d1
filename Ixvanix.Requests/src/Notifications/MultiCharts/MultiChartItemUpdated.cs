/*
 * MediatR notification carrying a MultiChartItem together with a separate SenderId string, both
 * settable.
 */
using Ixvanix.Models.Models;
using MediatR;

namespace Ixvanix.Requests.Notifications.MultiCharts
{
    public class MultiChartItemUpdated : INotification
    {
        public MultiChartItemUpdated()
        {
        }

        public MultiChartItem Item { get; set; }
        public string SenderId { get; set; }
    }
}
