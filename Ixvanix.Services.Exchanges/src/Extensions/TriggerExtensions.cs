/*
 * Pushes a TickersUpdated notification carrying the exchange id through the trigger service,
 * announcing that one exchange's tickers have changed.
 */
using System.Threading.Tasks;

using Ixvanix.Common;
using Ixvanix.Requests.Notifications.Markets;

namespace Ixvanix.Services.Exchanges.Extensions
{
    public static class TriggerExtensions
    {
        public static async Task RaiseTickersUpdated(this ITriggerService triggerService, string exchangeId)
        {
            var message = new TickersUpdated
            {
                ExchangeId = exchangeId
            };
            await triggerService.Push(message);
        }
    }
}
