/*
 * MediatR notification carrying only the id of an exchange.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.Exchanges
{
    public class ExchangeRemoved : INotification
    {
        public ExchangeRemoved()
        {
        }

        public string ExchangeId { get; set; }
    }
}
