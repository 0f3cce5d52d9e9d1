/*
 * Declares Telegram delivery for price alerts and a test send that needs no alert.
 */
using Ixvanix.Requests.Notifications.Alerts;
using System.Threading.Tasks;

namespace Ixvanix.Services.Notifications.Services
{
    public interface ITelegramService
    {
        Task SendTestNotification();
        Task Handle(AlertPriceReached notification);
    }
}
