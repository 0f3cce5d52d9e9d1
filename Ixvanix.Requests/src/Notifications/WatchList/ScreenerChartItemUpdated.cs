/*
 * MediatR notification carrying a market id and a Price that may be null.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.WatchList
{
    public class ScreenerChartItemUpdated : INotification
    {
        public ScreenerChartItemUpdated()
        {
        }

        public string MarketId { get; set; }
        public decimal? Price { get; set; }
    }
}
