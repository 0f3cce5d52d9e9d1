/*
 * MediatR notification carrying only an AlertId string.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.Alerts
{
    public class AlertRemoved : INotification
    {
        public AlertRemoved()
        {
        }

        public string AlertId { get; set; }
    }
}
