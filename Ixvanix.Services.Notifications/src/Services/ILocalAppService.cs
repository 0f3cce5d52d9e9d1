using System.Threading.Tasks;
using Ixvanix.Requests.Notifications.Alerts;

namespace Ixvanix.Services.Notifications.Services
{
    /// <summary>
    /// Delivers price alerts to the user's local mobile and browser apps, with a test send to check
    /// the setup.
    /// </summary>
    public interface ILocalAppService
    {
        /// <summary>
        /// Sends a notification to the local apps - mobile/browser
        /// </summary>
        /// <param name="notification">Price alert</param>
        /// <returns>Task result</returns>
        Task Handle(AlertPriceReached notification);

        Task SendTestNotification();
    }
}
