/*
 * MediatR notification carrying one ChromeNotification object, null until the Notification
 * property is set.
 */
using Ixvanix.Models.Models;
using MediatR;

namespace Ixvanix.Requests.Notifications.ChromeNotifications
{
    public class ChromeNotificationAdded : INotification
    {
        public ChromeNotificationAdded()
        {
        }

        public ChromeNotification Notification { get; set; }
    }
}
