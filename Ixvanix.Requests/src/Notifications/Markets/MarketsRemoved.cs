/*
 * MediatR notification carrying only an ExchangeId string.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.Markets
{
    public class MarketsRemoved : INotification
    {
        public MarketsRemoved()
        {
        }

        public string ExchangeId { get; set; }
    }
}
