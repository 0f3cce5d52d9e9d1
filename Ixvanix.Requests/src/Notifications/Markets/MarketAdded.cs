/*
 * MediatR notification carrying one Market object, null until set.
 */
using Ixvanix.Models.Models;
using MediatR;

namespace Ixvanix.Requests.Notifications.Markets
{
    public class MarketAdded : INotification
    {
        public MarketAdded()
        {
        }

        public Market Market { get; set; }
    }
}
