/*
 * MediatR notification naming one exchange by its ExchangeId string.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.Markets
{
    public class MarketsUpdated : INotification
    {
        public MarketsUpdated()
        {
        }

        public string ExchangeId { get; set; }
    }
}
