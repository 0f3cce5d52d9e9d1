/*
 * Binds the Telegram settings page to a SettingsTelegram object that is fetched from the setting
 * service on first use. Each property passes reads and writes straight through to that object and
 * then raises a change notice. The test command can run only while Enabled is true. It shows a
 * non-modal busy dialog and awaits the notification service's test send. It then closes the busy
 * dialog and shows either a success message or the error text, which it also logs.
 */
using System;
using System.Windows.Input;
using Ixvanix.App.Misc;
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Requests;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

/// <summary>
/// Settings page for Telegram alerts: edits go straight into SettingsTelegram (bot API key, chat or
/// user id), and a test send goes through the notification service.
/// </summary>
internal sealed class TelegramSettingsViewModel : DialogViewModel<TelegramSettingsView>
{
    private SettingsTelegram settings;
    private ICommand testCommand;

    public ISettingService SettingService { get; set; }
    public INotificationRequestService NotificationService { get; set; }
    public ILogger<TelegramSettingsViewModel> Logger { get; set; }

    public override string Title => Loc.Get("Settings.Telegram.Title");
    public override object Icon => FlatIcon.Get("TelegramIcon");

    /// <summary>
    /// Fetched lazily, so SettingService must be set before any bound property is read. After that
    /// the same object is kept, so every edit lands on it.
    /// </summary>
    public SettingsTelegram Settings => settings ?? (settings = SettingService.GetSettings<SettingsTelegram>());

    public bool Enabled { get => Settings.Enabled; set { Settings.Enabled = value; RaisePropertyChanged(); } }
    public string ApiKey { get => Settings.ApiKey; set { Settings.ApiKey = value; RaisePropertyChanged(); } }
    public string ChatId { get => Settings.ChatId; set { Settings.ChatId = value; RaisePropertyChanged(); } }
    public string UserId { get => Settings.UserId; set { Settings.UserId = value; RaisePropertyChanged(); } }

    /// <summary>
    /// Built once and reused; its CanExecute check reads Enabled.
    /// </summary>
    public ICommand TestCommand => testCommand ?? (testCommand = new DelegateCommand(OnTest, () => Enabled));

    private async void OnTest()
    {
        var busy = new BusyDialogViewModel();
        // Not awaited, so with isModal false the busy dialog stays up while the send below runs.
        _ = Dialog.SubDialog.ShowDialog(busy, isModal: false);
        try
        {
            await NotificationService.SendTestTelegramNotification();
            await busy.Close();
            await Dialog.SubDialog.ShowDialog(Messages.Information(Loc.Get("Settings.Telegram.TestSent")));
        }
        catch (Exception ex)
        {
            // Both paths close the busy dialog before showing their message, so the two
            // sub-dialogs are never open together.
            await busy.Close();
            await Dialog.SubDialog.ShowDialog(Messages.Error(ex.Message));
            Logger?.LogError(ex, "Telegram test send");
        }
    }
}
