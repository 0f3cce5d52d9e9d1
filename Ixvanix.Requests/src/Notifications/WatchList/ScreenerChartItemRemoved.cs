/*
 * MediatR notification identifying a screener chart item only by TickerId.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.WatchList
{
    public class ScreenerChartItemRemoved : INotification
    {
        public ScreenerChartItemRemoved()
        {
        }

        public string TickerId { get; set; }
    }
}
