/*
 * MediatR notification carrying one Market object in a settable property.
 */
using Ixvanix.Models.Models;
using MediatR;

namespace Ixvanix.Requests.Notifications.Markets
{
    public class MarketInfoUpdated : INotification
    {
        public MarketInfoUpdated()
        {
        }
        public Market Market { get; set; }
    }
}
