/*
 * MediatR notification carrying three strings: a market id, a ticker id and an owner dialog id.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.WatchList
{
    public class ScreenerChartItemAdded : INotification
    {
        public ScreenerChartItemAdded()
        {
        }

        public string MarketId { get; set; }
        public string TickerId { get; set; }
        public string OwnerDialogId { get; set; }
    }
}
