/*
 * Shows a notification payload as a popup when the common settings enable popups. The handler
 * reads the popup, sound and in-app flags from SettingsCommon, then calls ShowPopup and logs any
 * exception instead of rethrowing it. ShowPopup creates a NotificationManager on the application
 * dispatcher and shows the content through GuiUtils.Invoke.
 */
using System;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Models.Settings;
using Microsoft.Extensions.Logging;
using EvtaRia.Misc;
using Notifications.Wpf;

internal sealed class NotificationSettingsHandler : IPayloadHandler
{
    private readonly ISettingService _settingService;
    private readonly ILogger<NotificationSettingsHandler> _logger;

    public NotificationSettingsHandler(
        ISettingService settingService,
        ILogger<NotificationSettingsHandler> logger)
    {
        _settingService = settingService;
        _logger = logger;
    }

    public async Task HandlePayloadAsync(NotificationMessage notification)
    {
        var settings = _settingService.GetSettings<SettingsCommon>();

        // A popup setting that is unset counts as false, so nothing is shown.
        if (!settings.PopupNotificationsEnabled.GetValueOrDefault())
        {
            return;
        }

        try
        {
            // ShowPopup returns a completed task, so any exception it throws is raised at this
            // call and caught below.
            await ShowPopup(notification,
                settings.SoundForPopupNotificationsEnabled.GetValueOrDefault(),
                settings.PopupNotificationsShowInApp);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Notification service send opt");
        }
    }

    private static Task ShowPopup(NotificationMessage notification, bool playSound, bool inApp)
    {
        var notificationManager = new NotificationManager(System.Windows.Application.Current.Dispatcher);

        // Persistent notifications get a ten-day expiration; all others pass null.
        TimeSpan? expiration = notification.IsPersistent() ? TimeSpan.FromDays(10) : null;

        var area = "";

        // The area name stays empty unless in-app display is on.
        if (inApp)
        {
            area = "WindowArea";
        }

        GuiUtils.Invoke(() =>
        {
            notificationManager.Show(
                new NotificationContent()
                {
                    Title = notification.Title,
                    Message = notification.GetMessage() + " : " + notification.MarketUrl + " : " + notification.AlertId,
                    Type = notification.NotificationType,
                    Icon = null,
                    Image = null,
                    UserData = notification,
                    Timeout = notification.Timeout,
                    CloseOnClickingArea = notification.IsPersistent()
                },
                expirationTime: expiration,
                areaName: area);
        }, true);

        return Task.CompletedTask;
    }
}
