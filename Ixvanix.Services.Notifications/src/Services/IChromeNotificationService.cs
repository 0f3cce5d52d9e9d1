/*
 * Declares an asynchronous operation that adds a notification with a type, title and content.
 */
using System.Threading.Tasks;
using Ixvanix.Models.Enums;

namespace Ixvanix.Services.Notifications.Services
{
    public interface IChromeNotificationService
    {
        Task Add(ChromeNotificationType type, string title, string content);
    }
}
