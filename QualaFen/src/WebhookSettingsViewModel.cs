/*
 * Dialog view model that edits webhook settings. It loads SettingsWebhooks from ISettingService on
 * first use, wraps each WebhookEntry in a WebhookEntryViewModel for the Items list, and keeps the
 * model and the list in step when entries are added or removed. SettingService,
 * NotificationService and Logger are assigned as properties after construction, and SettingService
 * must be set before OnLoaded runs or Enabled is read. The test command sends a sample
 * notification through INotificationRequestService while a busy dialog is shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Ixvanix.App.Misc;
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models.Services;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Requests;
using Microsoft.Extensions.Logging;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

internal sealed class WebhookSettingsViewModel : DialogViewModel<WebhooksSettingsView>
{
    private SettingsWebhooks webhooksSettings;
    private ObservableCollection<WebhookEntryViewModel> items;

    public WebhookSettingsViewModel()
    {
    }

    public override string Title => Loc.Get("Settings.Webhooks.Title");

    public override object Icon => EvtaRia.Controls.FlatIcon.Get("WebhookIcon");

    /// <summary>
    /// False while Items is still null, which is the case until OnLoaded runs.
    /// </summary>
    public bool HasAnyItems => Items?.Any() == true;

    public ObservableCollection<WebhookEntryViewModel> Items
    {
        get => items;
        private set
        {
            // ObservableCollection compares by reference, so only assigning a different collection
            // raises the change notifications.
            if (Equals(value, items))
            {
                return;
            }

            items = value;
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(HasAnyItems));
        }
    }

    /// <summary>
    /// Each get creates a new command instance, unlike TestCommand, which is created once and
    /// cached.
    /// </summary>
    public ICommand RemoveEmailCommand => new DelegateCommand<WebhookEntryViewModel>(OnRemoveWebhook);
    public ICommand AddNewItemCommand => new DelegateCommand(OnAddNewItem);
    private ICommand testCommand;

    public ICommand TestCommand =>
        testCommand ?? (testCommand = new DelegateCommand(OnTestWebhook, () => Items?.Any(x => x.Enabled) == true));
    public ISettingService SettingService { get; set; }
    public INotificationRequestService NotificationService { get; set; }
    public ILogger<WebhookSettingsViewModel> Logger { get; set; }

    public bool Enabled
    {
        get => WebhooksSettings.Enabled;
        set
        {
            WebhooksSettings.Enabled = value;
            RaisePropertyChanged();
        }
    }

    public string SamplePayload => @"{
  ""alert_type"": ""Crossing"",
  ""symbol"": ""BTC/USDT"",
  ""base_symbol"": ""BTC"",
  ""quote_symbol"": ""USDT"",
  ""current_price"": ""60123"",
  ""triggered_at"": ""2026-01-01T12:00:00.0000000Z"",
  ""trigger_price"": ""60000"",
  ""direction"": ""Up"",
  ""optional_message"": ""Test notification""
}";
    /// <summary>
    /// Loaded once and cached, so every entry view model and the Enabled property edit the same
    /// settings object.
    /// </summary>
    private SettingsWebhooks WebhooksSettings => webhooksSettings ?? (webhooksSettings = SettingService.GetSettings<SettingsWebhooks>());

    protected override Task OnLoaded()
    {
        Items = new ObservableCollection<WebhookEntryViewModel>(
            WebhooksSettings.Webhooks.Select(CreateWebhookViewModel));
        return base.OnLoaded();
    }

    private void OnRemoveWebhook(WebhookEntryViewModel item)
    {
        // Removes the entry from the settings model first, then from the bound list. HasAnyItems
        // is raised by hand because the collection instance stays the same.
        WebhooksSettings.RemoveEntry(item.Model);
        Items.Remove(item);
        RaisePropertyChanged(() => HasAnyItems);
    }

    private void OnAddNewItem()
    {
        var entry = new WebhookEntry();
        WebhooksSettings.AddEntry(entry);
        // The new blank entry is added to the settings and to the list in the same step, so both
        // keep the same order.
        Items.Add(new WebhookEntryViewModel(WebhooksSettings, entry));
        RaisePropertyChanged(() => HasAnyItems);
    }

    /// <summary>
    /// An async void command handler. The busy dialog is shown without awaiting, so the send starts
    /// at once. Both the success path and the failure path close that dialog before showing their
    /// result, and exceptions are logged after the error message appears.
    /// </summary>
    private async void OnTestWebhook()
    {
        var vm = new BusyDialogViewModel();
        Dialog.SubDialog.ShowDialog(vm, isModal: false);
        try
        {
            await NotificationService.SendTestWebhookNotification();
            await vm.Close();
            await Dialog.SubDialog.ShowDialog(Messages.Information(Loc.Get("Settings.Webhooks.TestSent")));
        }
        catch (Exception ex)
        {
            await vm.Close();
            await Dialog.SubDialog.ShowDialog(Messages.Error("Failed to send test webhook."));
            Logger?.LogError(ex, "Webhook test send");
        }
    }

    private WebhookEntryViewModel CreateWebhookViewModel(WebhookEntry entry) =>
        new WebhookEntryViewModel(WebhooksSettings, entry);
}
