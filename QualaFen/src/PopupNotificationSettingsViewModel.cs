/*
 * Backs the pop-up notification settings page: three toggles bound to a SettingsCommon object and
 * a command that sends a sample alert through the payload handler. Settings are fetched from
 * SettingService on first access and cached, so every toggle reads and writes that one instance.
 * SettingService must therefore be set before any binding reads a toggle. The test command is
 * enabled only while pop-ups are switched on.
 */
using System;
using System.Windows.Input;
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Notifications.Alerts;
using Ixvanix.Requests.Requests;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

internal sealed class PopupNotificationSettingsViewModel : DialogViewModel<PopupNotificationSettingsView>
{
    private SettingsCommon _settings;
    private ICommand _sendTestNotificationCommand;

    public PopupNotificationSettingsViewModel()
    {
    }

    /// <summary>
    ///     Logger
    /// </summary>
    public ILogger<PopupNotificationSettingsViewModel> Logger { get; set; }

    public IDataCleanUpRequestsService DataCleanUpRequestsService { get; set; }

    public IPayloadHandler PopupNotificationService { get; set; }

    public ISettingService SettingService { get; set; }

    public SettingsCommon Settings
    {
        get
        {
            if (_settings != null)
            {
                return _settings;
            }

            // Loaded once on first use, and later reads return the cached instance, so changes
            // made by the toggles accumulate on the same object.
            _settings = SettingService.GetSettings<SettingsCommon>();

            return _settings;
        }
    }

    public bool? PopupNotificationsEnabled
    {
        get => Settings.PopupNotificationsEnabled;
        set
        {
            Settings.PopupNotificationsEnabled = value;
            RaisePropertyChanged(() => PopupNotificationsEnabled);
        }
    }

    public bool? SoundForPopupNotificationsEnabled
    {
        get => Settings.SoundForPopupNotificationsEnabled;
        set
        {
            Settings.SoundForPopupNotificationsEnabled = value;
            RaisePropertyChanged(() => SoundForPopupNotificationsEnabled);
        }
    }

    public bool PopupNotificationsShowInApp
    {
        get => Settings.PopupNotificationsShowInApp;
        set
        {
            Settings.PopupNotificationsShowInApp = value;
            RaisePropertyChanged(() => PopupNotificationsShowInApp);
        }
    }

    /// <summary>
    /// Built lazily on first read and then reused, with IsSendTestNotificationEnabled as the
    /// can-execute check.
    /// </summary>
    public ICommand SendTestNotificationCommand =>
        _sendTestNotificationCommand ??
        (_sendTestNotificationCommand = new DelegateCommand(SendTestNotification, IsSendTestNotificationEnabled));

    /// <inheritdoc />
    public override object Icon => FlatIcon.Get("PopupIcon");

    /// <inheritdoc />
    public override string Title => Loc.Get("Settings.PopupNotifications.PageTitle");

    /// <summary>
    /// Runs as a command handler that nothing awaits, so failures while building or delivering the
    /// sample are logged in the catch instead of propagating.
    /// </summary>
    private async void SendTestNotification()
    {
        try
        {
            // create alert and add dummy info
            AlertTriggerInfo triggerInfo = AlertTriggerInfo.Sample();
            // The sample trigger info gets a localized test text, and the formatter derives the
            // title and message from it.
            triggerInfo.OptionalMessage = Loc.Get("Alerts.Notification.TestMessage");

            // do popup
            await PopupNotificationService.HandlePayloadAsync(NotificationMessage.Create(
                AlertFormatter.GetDefaultTitle(triggerInfo),
                AlertFormatter.GetDefaultMessage(triggerInfo),
                NotificationLevel.Information,
                icon: null,
                isPersistent: false,
                soundName: "Generic2",
                useDefaultIcon: true));
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Common settings notification test");
        }
    }

    /// <summary>
    /// The setting is nullable, so null and false both disable the command: null == true is false.
    /// </summary>
    private bool IsSendTestNotificationEnabled()
    {
        // only if enabled
        return PopupNotificationsEnabled == true;
    }
}
