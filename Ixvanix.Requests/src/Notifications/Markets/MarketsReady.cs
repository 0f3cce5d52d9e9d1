/*
 * MediatR notification with no data; publishing it is the whole signal.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.Markets
{
    public class MarketsReady : INotification
    {
        public MarketsReady()
        {
        }
    }
}
