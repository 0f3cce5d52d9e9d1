/*
 * MediatR notification whose exchange id is fixed by the constructor and exposed through a getter
 * only, so no receiver can reassign it.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.Exchanges
{
    public class ExchangeUpdated : INotification
    {
        private readonly string _exchangeId;

        public ExchangeUpdated(string exchangeId)
        {
            _exchangeId = exchangeId;
        }

        public string ExchangeId
        {
            get => _exchangeId;
        }
    }
}
