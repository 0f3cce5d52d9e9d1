/*
 * Backs a dialog that lists configured local executables, lets the user add one through a file
 * picker or remove one, toggles the feature and sends a test notification. Settings are fetched
 * lazily from SettingService, and Items mirrors Settings.LocalApps: each add and remove updates
 * both, then raises HasAnyItems. The services are assigned through properties after construction,
 * so they have to be set before OnLoaded reads Settings.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ixvanix.App.Misc;
using Ixvanix.Common.Localization;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Models.Models.Services;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Requests;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

/// <summary>
/// Handles setup of local apps.
/// </summary>
internal sealed class LocalAppsSettingsViewModel : DialogViewModel<LocalAppsSettingsView>
{
    /// <summary>
    /// Null until OnLoaded runs; RemoveApp and AddNewApp dereference it with the null-forgiving
    /// operator and so rely on load having happened.
    /// </summary>
    private ObservableCollection<LocalAppViewModel>? _items;
    private SettingsLocalApps? _settings;
    private ICommand? _testCommand;

    public override string Title => Loc.Get("Settings.LocalApps.Title");

    public override object Icon => FlatIcon.Get("LocalAppIcon");

    /// <summary>
    /// False both when Items is null and when it is empty.
    /// </summary>
    public bool HasAnyItems => Items?.Any() == true;
    public ObservableCollection<LocalAppViewModel>? Items
    {
        get => _items;
        private set
        {
            // Assigning the same collection raises no notifications.
            if (Equals(value, _items))
                return;

            _items = value;
            RaisePropertyChanged();
            RaisePropertyChanged(() => HasAnyItems);
        }
    }

    /// <summary>
    /// Fetched on first access and cached, so every later read and write goes to the same settings
    /// object.
    /// </summary>
    public SettingsLocalApps Settings => _settings ??= SettingService.GetSettings<SettingsLocalApps>();

    public bool Enabled
    {
        get => Settings.Enabled;
        set
        {
            // Writes straight into the shared settings object; only Enabled is announced.
            Settings.Enabled = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Removes a local app from the settings.
    /// </summary>
    public ICommand RemoveEmailCommand => new DelegateCommand<LocalAppViewModel>(RemoveApp);


    /// <summary>
    /// A new command is created on each read, whereas TestCommand is cached so one instance keeps
    /// its CanExecute predicate.
    /// </summary>
    public ICommand AddNewItemCommand => new DelegateCommand(AddNewApp);

    public ICommand TestCommand => _testCommand ??= new DelegateCommand(TestExecute, CanTestExecute);

    /// <summary>
    /// Parameterless configuration constructor.
    /// </summary>
    public LocalAppsSettingsViewModel()
    {
    }

    public ILogger<LocalAppsSettingsViewModel> Logger { get; set; } = null!;
    public ISettingService SettingService { get; set; } = null!;
    public INotificationRequestService NotificationService { get; set; } = null!;

    protected override Task OnLoaded()
    {
        // Builds one item view model per stored entry, each holding the same Settings instance.
        Items = new ObservableCollection<LocalAppViewModel>(Settings.LocalApps.Select(ConvertToItemVm));
        return base.OnLoaded();
    }

    private void RemoveApp(LocalAppViewModel app)
    {
        // The entry leaves the settings first, then the visible list, keeping the two in step.
        Settings.RemoveApp(app.Model);
        Items!.Remove(app);
        RaisePropertyChanged(() => HasAnyItems);
    }

    /// <summary>
    /// Being async void, it handles its own exceptions: the error is shown in a sub-dialog and then
    /// logged.
    /// </summary>
    private async void AddNewApp()
    {
        Exception? dialogException = null;
        try
        {
            var openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "Executable (*.exe)|*.exe";
            // The dialog result is not checked; a cancelled dialog leaves FileName empty, so
            // nothing is added.
            openFileDialog.ShowDialog();
            if (!string.IsNullOrEmpty(openFileDialog.FileName))
            {
                var newApp = new LocalAppEntry() { Path = openFileDialog.FileName };
                Settings.AddApp(newApp);
                Items!.Add(new LocalAppViewModel(Settings, newApp));
                RaisePropertyChanged(() => HasAnyItems);
            }
        }
        catch (Exception ex)
        {
            // The exception is kept so logging happens after the error dialog has been awaited.
            dialogException = ex;
            //Show the error to the user.
            await Dialog.SubDialog.ShowDialog(
                new TextMessageDialogViewModel(Loc.Get("Settings.LocalApps.RunError", dialogException!.Message), MessageBoxButton.OK, MessageBoxImage.Error));
        }

        //Log an error with the local app.
        if (dialogException != null)
        {
            Logger.LogError(dialogException, "Adding local app");
        }
    }

    /// <summary>
    /// The busy dialog is shown without awaiting so the test can run while it stays open; it is
    /// closed before the success message, or in the failure path if anything throws.
    /// </summary>
    private async void TestExecute()
    {
        Exception? dialogException = null;

        //Block the screen while sending the test.
        var vm = new BusyDialogViewModel();

        try { 

            //Show the busy screen.
            Dialog.SubDialog.ShowDialog(vm);

            //Test the local app.
            await NotificationService.SendTestLocalAppNotification();

            //Close the busy screen.
            await vm.Close();

            await Dialog.SubDialog.ShowDialog(Messages.Information(Loc.Get("Settings.LocalApps.TestSent")));

        }
        catch (Exception ex)
        {
            dialogException = ex;
        }

        if (dialogException != null)
        {
            // Closes the busy dialog here because an exception skips the close inside the try
            // block.
            await vm.Close();

            //Show the error to the user.
            await Dialog.SubDialog.ShowDialog(Messages.Error("Failed to launch local apps."));

            // Logging comes after the user has dismissed the error message.
            Logger?.LogError(dialogException, "Local app test send");
        }
    }

    #region Helpers
    /// <summary>
    /// Evaluates to false while Items is null or empty.
    /// </summary>
    private bool CanTestExecute()
    {
        return Items?.Any() == true;
    }

    private LocalAppViewModel ConvertToItemVm(LocalAppEntry entry)
    {
        // Passes Settings so the item view model edits the same settings object as this dialog.
        return new LocalAppViewModel(Settings, entry);
    }
    #endregion
}
