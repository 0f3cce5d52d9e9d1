/*
 * MediatR notification carrying an alert id, the Alert and an AlertTriggerInfo describing what
 * fired; every property starts null.
 */
using Ixvanix.Models.Models.Alerts;
using MediatR;

namespace Ixvanix.Requests.Notifications.Alerts
{
    public class AlertPriceReached : INotification
    {
        public AlertPriceReached()
        {
        }

        public string AlertId { get; set; }
        public Alert Alert { get; set; }
        public AlertTriggerInfo Trigger { get; set; }
    }
}
