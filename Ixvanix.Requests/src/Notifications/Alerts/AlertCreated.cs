/*
 * MediatR notification carrying an Alert object and an AlertId string, both settable; nothing here
 * ties one to the other.
 */
using Ixvanix.Models.Models.Alerts;
using MediatR;

namespace Ixvanix.Requests.Notifications.Alerts
{
    public class AlertCreated : INotification
    {
        public AlertCreated()
        {
        }

        public Alert Alert { get; set; }

        public string AlertId { get; set; }
    }
}
