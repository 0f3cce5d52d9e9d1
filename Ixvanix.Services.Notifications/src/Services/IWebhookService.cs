/*
 * Declares webhook delivery for price alerts and a test send that needs no alert.
 */
using System.Threading.Tasks;
using Ixvanix.Requests.Notifications.Alerts;

namespace Ixvanix.Services.Notifications.Services
{
    public interface IWebhookService
    {
        Task Handle(AlertPriceReached notification);
        Task SendTestNotification();
    }
}
