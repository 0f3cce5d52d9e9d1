/*
 * MediatR notification carrying an exchange id and a provider name, both settable strings.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.Exchanges
{
    public class ExchangeAdded : INotification
    {
        public ExchangeAdded()
        {
        }

        public string ExchangeId { get; set; }
        public string ProviderName { get; set; }
    }
}
