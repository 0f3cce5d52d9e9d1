/*
 * Declares email delivery for price alerts, plus a test send that returns a string.
 */
using System.Threading.Tasks;
using Ixvanix.Requests.Notifications.Alerts;

namespace Ixvanix.Services.Notifications.Services
{
    public interface IEmailService
    {
        Task<string> SendTestNotification();
        Task Handle(AlertPriceReached notification);
    }
}
