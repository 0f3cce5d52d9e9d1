/*
 * Turns a chrome notification's type, title and content into a ChromeNotificationAdded event and
 * pushes it through the trigger service. It keeps no state beyond that injected service, and every
 * call builds a fresh notification object.
 */
using System;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Requests.Notifications.ChromeNotifications;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;

namespace Ixvanix.Services.Notifications.Services.Implementation
{
    public class ChromeNotificationService : IChromeNotificationService
    {
        private readonly ITriggerService _triggerService;

        public ChromeNotificationService(ITriggerService triggerService)
        {
            _triggerService = triggerService;
        }

        /// <summary>
        /// The returned task finishes only after Push completes, so a caller awaiting Add sees any
        /// failure raised by the trigger service.
        /// </summary>
        public async Task Add(ChromeNotificationType type, string title, string content)
        {
            await _triggerService.Push(new ChromeNotificationAdded()
                                       {
                                           Notification = new ChromeNotification()
                                                          {
                                                              Content = content,
                                                              Time    = DateTime.Now,
                                                              Title = title,
                                                              Type    = type
                                                          }
                                       });
        }
    }
}
