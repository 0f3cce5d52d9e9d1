/*
 * MediatR notification carrying only a Symbol string.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.CoinInfo
{
    public class CoinInfoAdded : INotification
    {
        public CoinInfoAdded()
        {
        }

        public string Symbol { get; set; }
    }
}
