/*
 * Extension methods on ITriggerService that turn alert, market, screener-chart and multi-chart
 * changes into notification request objects and hand each one to the service's Push method. Every
 * method builds exactly one request from its arguments, awaits Push and returns, keeping no state
 * and checking no inputs. Callers choose which event to raise and when, so notifications go out in
 * the order callers await these methods.
 */
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Requests.Notifications.Alerts;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Requests.Notifications.MultiCharts;
using Ixvanix.Requests.Notifications.WatchList;

namespace Ixvanix.Services.Markets.Extensions
{
    /// <summary>
    /// Static helpers let callers write triggerService.SendMarketAdded(market) instead of building
    /// each request type, and any exception from Push reaches the caller through the awaited task.
    /// </summary>
    public static class TriggerExtensions
    {
        public static async Task SendAlertCreated(this ITriggerService triggerService, Ixvanix.Models.Models.Alerts.Alert alert)
        {
            // Both the id and the whole alert are sent; alert.Id is read here, so a null alert
            // throws before anything is pushed.
            await triggerService.Push(new AlertCreated
            {
                AlertId = alert.Id, Alert = alert
            });
        }

        public static async Task SendAlertRemoved(this ITriggerService triggerService, string alertId)
        {
            await triggerService.Push(new AlertRemoved
            {
                AlertId = alertId
            });
        }

        public static async Task SendAlertUpdated(this ITriggerService triggerService, string alertId)
        {
            await triggerService.Push(new AlertUpdated
            {
                AlertId = alertId
            });
        }

        public static async Task SendAlertPriceReached(this ITriggerService triggerService,
            Ixvanix.Models.Models.Alerts.Alert alert, AlertTriggerInfo trigger)
        {
            // The alert and its trigger details travel in one message, so a receiver gets both
            // what fired and why; trigger is passed as given, null included.
            await triggerService.Push(new AlertPriceReached
            {
                AlertId = alert.Id, Alert = alert, Trigger = trigger
            });
        }

        public static async Task SendMarketsUpdated(this ITriggerService triggerService, string exchangeId)
        {
            // Only the exchange id is sent, so the notice covers that exchange's markets as a
            // group rather than naming one market.
            await triggerService.Push(new MarketsUpdated
            {
                ExchangeId = exchangeId
            });
        }

        public static async Task SendMarketsRemoved(this ITriggerService triggerService, string exchangeId)
        {
            await triggerService.Push(new MarketsRemoved
            {
                ExchangeId = exchangeId
            });
        }

        public static async Task SendMarketInfoUpdated(this ITriggerService triggerService,
            Ixvanix.Models.Models.Market market)
        {
            await triggerService.Push(new MarketInfoUpdated
            {
                Market = market
            });
        }

        public static async Task SendMarketRemoved(this ITriggerService triggerService, Ixvanix.Models.Models.Market market)
        {
            await triggerService.Push(new MarketRemoved
            {
                Market = market
            });
        }

        public static async Task SendMarketAdded(this ITriggerService triggerService, Ixvanix.Models.Models.Market market)
        {
            await triggerService.Push(new MarketAdded
            {
                Market = market
            });
        }

        public static async Task SendQuickChartItemAdded(this ITriggerService triggerService, string tickerId,
            string marketId, string ownerDialogId)
        {
            // The request pushed is ScreenerChartItemAdded, carrying the ticker, market and owning
            // dialog ids.
            await triggerService.Push(new ScreenerChartItemAdded
            {
                TickerId = tickerId, MarketId = marketId, OwnerDialogId = ownerDialogId
            });
        }

        public static async Task SendWatchListItemRemoved(this ITriggerService triggerService, string tickerId)
        {
            // The screener-chart removal is keyed by ticker id alone.
            await triggerService.Push(new ScreenerChartItemRemoved
            {
                TickerId = tickerId
            });
        }

        public static async Task SendWatchListItemUpdated(this ITriggerService triggerService,
            Ixvanix.Models.Models.Misc.QuickChartItem ticker)
        {
            // Only MarketId and Price are copied from the item, and a null ticker throws here
            // before the push.
            await triggerService.Push(new ScreenerChartItemUpdated
            {
                MarketId = ticker.MarketId, Price = ticker.Price
            });
        }

        public static async Task SendMultiChartItemAdded(this ITriggerService triggerService,
            Ixvanix.Models.Models.MultiChartItem item)
        {
            await triggerService.Push(new MultiChartItemAdded
            {
                Item = item
            });
        }

        public static async Task SendMultiChartItemUpdated(this ITriggerService triggerService,
            Ixvanix.Models.Models.MultiChartItem item, string senderId = null)
        {
            // senderId defaults to null and is passed through unchanged, so a receiver can see who
            // sent the update when one is given.
            await triggerService.Push(new MultiChartItemUpdated
            {
                Item = item, SenderId = senderId
            });
        }

        public static async Task SendMultiChartItemRemoved(this ITriggerService triggerService,
            string id)
        {
            // Removal carries only the item id, not the item itself.
            await triggerService.Push(new MultiChartItemRemoved
            {
                Id = id
            });
        }
    }
}
