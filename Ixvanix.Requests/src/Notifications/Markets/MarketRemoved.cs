/*
 * MediatR notification carrying a single Market object, null until set.
 */
using Ixvanix.Models.Models;
using MediatR;

namespace Ixvanix.Requests.Notifications.Markets
{
    public class MarketRemoved : INotification
    {
        public MarketRemoved()
        {
        }

        public Market Market { get; set; }
    }
}
