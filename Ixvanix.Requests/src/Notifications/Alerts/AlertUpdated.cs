/*
 * MediatR notification carrying only an AlertId string.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.Alerts
{
    public class AlertUpdated : INotification
    {
        public AlertUpdated()
        {
        }

        public string AlertId { get; set; }
    }
}
