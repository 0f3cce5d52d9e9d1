/*
 * MediatR notification identifying a multi-chart item only by its Id string.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.MultiCharts
{
    public class MultiChartItemRemoved : INotification
    {
        public MultiChartItemRemoved()
        {
        }

        public string Id { get; set; }
    }
}
