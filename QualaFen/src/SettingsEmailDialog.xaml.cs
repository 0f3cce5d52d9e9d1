/*
 * Edits the email notification settings in place: each bound property reads and writes a field of
 * one cached settings object and raises a change notice. On load it puts the stored password into
 * both password boxes and wraps each stored recipient in a row view model. It then builds a fixed
 * provider list and selects the provider whose name matches the stored one, which copies that
 * preset's host, port and SSL flag into the settings. The test command copies the password from
 * the box that matches the provider, then sends a test email while a busy sub-dialog is shown. The
 * add and remove commands change both the settings' recipients and Items, keeping them in step.
 */
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models.Services;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Requests;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QualaFen.Views;

internal sealed class EmailSettingsViewModel : DialogViewModel<EmailSettingsView>
{
    /// <summary>
    /// Loaded on first read of Settings and then reused, so every property edits the same object.
    /// </summary>
    private SettingsEmail _settings;
    private ServerConnection _selectedProvider;
    private ObservableCollection<EmailRecipientViewModel> _items;
    private ILogger<EmailSettingsViewModel> _logger;
    private ISettingService _settingService;
    private INotificationRequestService _notificationService;
    private List<ServerConnection> _providers;

    public EmailSettingsViewModel() { }

    public override object Icon
    {
        get { return FlatIcon.Get("EmailIcon"); }
    }

    public ILogger<EmailSettingsViewModel> Logger
    {
        get { return this._logger; }
        set { this._logger = value; }
    }

    public ISettingService SettingService
    {
        get { return this._settingService; }
        set { this._settingService = value; }
    }

    public INotificationRequestService NotificationService
    {
        get { return this._notificationService; }
        set { this._notificationService = value; }
    }

    public List<ServerConnection> Providers
    {
        get { return this._providers; }
        private set { this._providers = value; }
    }

    public bool HasAnyItems
    {
        // False until OnLoaded creates Items. In-place changes to the collection do not notify
        // this property, so the recipient commands raise it themselves.
        get { return this.Items?.Any() ?? false; }
    }

    public ServerConnection SelectedProvider
    {
        get { return this._selectedProvider; }
        set
        {
            // Setting an equal value returns here, so the notices and the preset copy do not run
            // again.
            if (Equals(value, this._selectedProvider)) return;
            this._selectedProvider = value;

            RaisePropertyChanged("SelectedProvider");
            RaisePropertyChanged(() => IsCustomEmailProviderSelected);
            RaisePropertyChanged(() => IsGoogleEmailProviderSelected);

            // Runs after the notices, so the provider fields in the settings change right after
            // the selection does.
            UpdateProviderPreset();
        }
    }

    // Called automatically when provider changes
    private void UpdateProviderPreset()
    {
        var provider = this.SelectedProvider;

        // The name is stored so that OnLoaded can select the same provider again by name.
        this.Settings.Provider = provider.ProviderName;

        // A null preset value leaves the current setting as it is. Selecting Gmail sets
        // smtp.gmail.com, 587 and SSL on; switching to Custom then keeps those three values.
        if (provider.Host != null)
            this.Host = provider.Host;

        if (provider.Port.HasValue)
            this.Port = provider.Port.Value;

        if (provider.IsSsl.HasValue)
            this.EnableSsl = provider.IsSsl.Value;
    }

    public bool IsCustomEmailProviderSelected
    {
        get { return this.SelectedProvider?.ProviderName == "Custom"; }
    }
    public bool IsGoogleEmailProviderSelected
    {
        get { return this.SelectedProvider?.ProviderName == "Gmail"; }
    }

    public SettingsEmail Settings
    {
        get
        {
            // SettingService must be assigned before anything reads Settings.
            return this._settings ?? (this._settings = SettingService.GetSettings<SettingsEmail>());
        }
    }

    public override string Title
    {
        get { return Loc.Get("Settings.Email.Title"); }
    }

    public bool Enabled
    {
        get
        {
            return this.Settings.Enabled;
        }
        set
        {
            this.Settings.Enabled = value;
            RaisePropertyChanged(() => Enabled);
        }
    }

    protected override Task OnReLoaded()
    {
        // Both boxes get the password because UpdatePasswordSetting reads from either one,
        // depending on the provider.
        Dialog.PrimaryPasswordBox.Password = Settings.Password;
        Dialog.SecondaryPasswordBox.Password = Settings.Password;

        return base.OnReLoaded();
    }

    protected override Task OnLoaded()
    {
        Dialog.PrimaryPasswordBox.Password = Settings.Password;
        Dialog.SecondaryPasswordBox.Password = Settings.Password;

        // Each row view model gets the shared settings object along with its own entry.
        this.Items = new ObservableCollection<EmailRecipientViewModel>(Settings.Recipients.Select(CreateRecipientViewModel));
        
        this.Providers = this.GetProviders();

        // The Providers setter raises no notice, so the binding is refreshed here.
        RaisePropertyChanged(() => this.Providers);

        // Goes through the SelectedProvider setter, so the matched preset overwrites the stored
        // host, port and SSL flag.
        this.SelectedProvider = this.Providers.FirstOrDefault(x => x.ProviderName == this.Settings.Provider);

        return base.OnLoaded();
    }

    public ICommand TestCommand
    {
        get
        {
            // Built once and cached, so the same command and CanExecute predicate are returned on
            // every read.
            return this._testCommand ?? (this._testCommand = new DelegateCommand(async () =>
            {
                var busyDialogViewModel = new BusyDialogViewModel();

                try
                {
                    // Show busy indicator while sending a test email
                    Dialog.SubDialog.ShowDialog(busyDialogViewModel);

                    // The password boxes are set and read in code, not bound, so their value
                    // reaches the settings only through this call.
                    this.UpdatePasswordSetting();

                    var response = await _notificationService.SendTestEmailNotification();

                    await busyDialogViewModel.Close();

                    // The value returned by the service is formatted into the localized
                    // confirmation text.
                    await Dialog.SubDialog.ShowDialog(Ixvanix.App.Misc.Messages.Information(Loc.Get("Settings.Email.TestSent", response)));
                }
                catch (Exception)
                {
                    // Any exception closes the busy dialog and shows one fixed error message.
                    await busyDialogViewModel.Close();

                    await Dialog.SubDialog.ShowDialog(Ixvanix.App.Misc.Messages.Error("Failed to send an email"));
                }
            }, CanExecuteTestCommand));
        }
    }

    private void UpdatePasswordSetting()
    {
        // Gmail and Outlook / Live use the secondary box and force the sender to equal the
        // username. Every other name, Custom included, uses the primary box.
        if (this.SelectedProvider.ProviderName == "Gmail" ||
            this.SelectedProvider.ProviderName == "Outlook / Live")
        {
            // For Google and Outlook accounts only - sender email must be equal login email. Force set it in user interface.
            this.SenderEmail = this.Username;

            // Use a different password box control for Google and Outlook
            this.Settings.Password = Dialog.SecondaryPasswordBox.Password;
        }
        else
        {
            this.Settings.Password = Dialog.PrimaryPasswordBox.Password;
        }
    }

    private List<ServerConnection> GetProviders()
    {
        // A new list is built on each call. Custom has no host, port or SSL, so selecting it keeps
        // whatever values are already there.
        return new List<ServerConnection>()
        {
            new ServerConnection()
            {
                ProviderName = "Gmail",
                Host = "smtp.gmail.com",
                Port = 587,
                IsSsl = true
            },
            new ServerConnection()
            {
                ProviderName = "Outlook / Live",
                Host = "smtp-mail.outlook.com",
                Port = 587,
                IsSsl = true
            },
            new ServerConnection()
            {
                ProviderName = "Custom",
            }
        };
    }

    public ICommand NavigateExternalCommand
    {
        // A new command is made on each read. The bound string parameter is passed straight to
        // Process.Start.
        get { return new DelegateCommand<string>(x =>
        {
            Process.Start(x);
        }); }
    }

    public string Host
    {
        get
        {
            return this.Settings.Host;
        }
        set
        {
            this.Settings.Host = value;
            RaisePropertyChanged(() => Host);
        }
    }

    public int Port
    {
        get
        {
            return this.Settings.Port;
        }
        set
        {
            this.Settings.Port = value;
            RaisePropertyChanged(() => Port);
        }
    }

    public bool EnableSsl
    {
        get
        {
            return this.Settings.EnableSsl;
        }
        set
        {
            this.Settings.EnableSsl = value;
            RaisePropertyChanged(() => EnableSsl);
        }
    }

    public ObservableCollection<EmailRecipientViewModel> Items
    {
        get { return this._items; }
        private set
        {
            // Replacing the collection raises notices for Items and HasAnyItems.
            if (Equals(value, this._items)) return;
            this._items = value;
            RaisePropertyChanged("Items");
            RaisePropertyChanged("HasAnyItems");
        }
    }

    public string Username
    {
        get
        {
            return this.Settings.Username;
        }
        set
        {
            this.Settings.Username = value;
            RaisePropertyChanged(() => Username);
        }
    }

    public string SenderEmail
    {
        get
        {
            return this.Settings.SenderEmail;
        }
        set
        {
            this.Settings.SenderEmail = value;
            RaisePropertyChanged(() => SenderEmail);
        }
    }

    public ICommand AddNewEmailCommand
    {
        // The entry is added to the settings first, then wrapped for display, so the two lists
        // keep the same entries.
        get { return new DelegateCommand(() =>
        {
            var entry = new EmailRecipientEntry();

            this.Settings.AddRecipient(entry);

            Items.Add(new EmailRecipientViewModel(this.Settings, entry));

            RaisePropertyChanged(() => HasAnyItems);
        });  }
    }

    public ICommand RemoveEmailCommand
    {
        get { return new DelegateCommand<EmailRecipientViewModel>(x =>
        {
            // The entry is removed from the settings through the row's Model, then the row is
            // removed from Items.
            this.Settings.RemoveRecipient(x.Model);

            this.Items.Remove(x);

            RaisePropertyChanged(() => HasAnyItems);
        }); }
    }

    private EmailRecipientViewModel CreateRecipientViewModel(EmailRecipientEntry x)
    {
        return new EmailRecipientViewModel(this.Settings, x);
    }
    
    private bool CanExecuteTestCommand()
    {
        // True only when at least one recipient is valid and has email notification enabled. False
        // before Items exists.
        return this.Items?.Any(x => x.IsValid && x.IsEnabledEmailNotification()) ?? false;
    }

    private ICommand _testCommand;
}
