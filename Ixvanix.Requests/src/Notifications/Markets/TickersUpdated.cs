/*
 * MediatR notification carrying only an ExchangeId string.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.Markets
{
    public class TickersUpdated : INotification
    {
        public TickersUpdated()
        {
        }

        public string ExchangeId { get; set; }
    }
}
