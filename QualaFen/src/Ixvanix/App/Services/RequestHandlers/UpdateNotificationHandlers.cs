/*
 * Handles two MediatR notifications by posting information messages to the chrome notification
 * service. A TextNotification announces a new version: its body wording depends on the AutoUpdates
 * setting, and when that setting is on, applying the update is also started. An AppNotification
 * posts a fixed "ready" title and body. Both handlers return a completed task.
 */
using MediatR;
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Requests;
using System.Threading;
using System.Threading.Tasks;

namespace Ixvanix.App.Services.RequestHandlers
{
    public class UpdateNotificationHandlers :
        INotificationHandler<TextNotification>,
        INotificationHandler<AppNotification>
    {
        private readonly ISettingService _settingsService;
        private readonly IUpdateChecker _updateService;
        private readonly IChromeNotificationRequestsService _notificationService;

        public UpdateNotificationHandlers(
            ISettingService settingsService,
            IUpdateChecker updateService,
            IChromeNotificationRequestsService notificationService)
        {
            _settingsService = settingsService;
            _updateService = updateService;
            _notificationService = notificationService;
        }

        public Task Handle(TextNotification notification, CancellationToken cancellationToken)
        {
            // Read at every notification, so a changed setting affects the next notification.
            bool _autoUpdate = _settingsService.GetSettings<SettingsCommon>().AutoUpdates;
            // With AutoUpdates on, the NewVersionBody text is used; with it off,
            // NewVersionBodyPleaseUpdate is used. Both receive the notification's message as an
            // argument.
            string _body = _autoUpdate
                ? Loc.Get("Update.NewVersionBody", notification.GetMessage())
                : Loc.Get("Update.NewVersionBodyPleaseUpdate", notification.GetMessage());

            _notificationService.Add(ChromeNotificationType.Information, Loc.Get("Update.NewVersionTitle"), _body);

            if (_autoUpdate)
                _updateService.ApplyUpdateAsync();

            return Task.CompletedTask;
        }

        public Task Handle(AppNotification notification, CancellationToken cancellationToken)
        {
            _notificationService.Add(ChromeNotificationType.Information, Loc.Get("Update.ReadyTitle"), Loc.Get("Update.ReadyBody"));

            return Task.CompletedTask;
        }
    }
}
