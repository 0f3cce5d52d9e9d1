/*
 * Backs the common settings dialog: it exposes persisted preferences, update status, language
 * choice and reset, feedback and restart commands for binding. The service properties are set from
 * outside and must be in place before use, since `Settings` loads its object lazily from
 * `SettingService` and every preference property reads and writes that one cached object.
 * `OnLoaded` subscribes to update notifications and copies the current update state, and the
 * handlers then keep `NewAvailableVersion`, `IsNewVersionApplied` and the header visibility
 * current.
 */
#region Imports

using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Requests;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using Squirrel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QualaFen.Views;

#endregion

internal sealed class CommonSettingsViewModel : DialogViewModel<CommonSettingsView> {

    private SettingsCommon _settings;
    private string _newAvailableVersion;
    private bool _isNewVersionApplied;
    private ILogger<CommonSettingsViewModel> _logger;
    private IDataCleanUpRequestsService _dataCleanUpRequestsService;
    private IPayloadHandler _popupNotificationService;
    private ISettingService _settingService;
    private IUpdateChecker _updateService;
    private ITriggerService _triggerService;

    public ILogger<CommonSettingsViewModel> Logger {
        get => _logger;
        set => _logger = value;
    }

    public IDataCleanUpRequestsService DataCleanUpRequestsService {
        get => _dataCleanUpRequestsService;
        set => _dataCleanUpRequestsService = value;
    }

    public IPayloadHandler PopupNotificationService {
        get => _popupNotificationService;
        set => _popupNotificationService = value;
    }

    public ISettingService SettingService {
        get => _settingService;
        set => _settingService = value;
    }

    public IUpdateChecker UpdateService {
        get => _updateService;
        set => _updateService = value;
    }

    public ITriggerService TriggerService {
        get => _triggerService;
        set => _triggerService = value;
    }

    /// <summary>
    /// Loaded once on first access and cached, so every preference property edits the same object;
    /// touching it before `SettingService` is assigned throws.
    /// </summary>
    public SettingsCommon Settings {
        get {
            if (_settings != null) {
                return _settings;
            }

            _settings = SettingService.GetSettings<SettingsCommon>();
            return _settings;
        }
    }

    public bool IsNewVersionApplied {
        get => _isNewVersionApplied;
        set {
            // Raises the change only when the value really differs, so repeated refreshes from
            // `OnLoaded` and the apply handler stay quiet.
            if (value == _isNewVersionApplied) {
                return;
            }

            _isNewVersionApplied = value;
            RaisePropertyChanged(nameof(IsNewVersionApplied));
        }
    }

    public bool AutoUpdates {
        get => Settings.AutoUpdates;
        set {
            Settings.AutoUpdates = value;
            RaisePropertyChanged(() => AutoUpdates);
        }
    }

    public string NewAvailableVersion {
        get => _newAvailableVersion;
        private set {
            _newAvailableVersion = value;
            RaisePropertyChanged(() => NewAvailableVersion);
        }
    }

    public bool? MinimizeToTray {
        get => Settings.MinimizeToTray;
        set {
            Settings.MinimizeToTray = value;
            RaisePropertyChanged(() => MinimizeToTray);
        }
    }

    /// <summary>
    /// Changing the setting records the moment and source as the
    /// error-report consent.
    /// </summary>
    public bool SendErrorReports {
        get => Settings.SendErrorReports;
        set {
            // Returning early on an unchanged value keeps a rebind or repeated assignment from
            // rewriting the consent time and source.
            if (value == Settings.SendErrorReports) return;
            Settings.SendErrorReports = value;
            Settings.ErrorReportsConsentAt = DateTime.UtcNow;
            Settings.ErrorReportsConsentSource = "settings";
            RaisePropertyChanged(() => SendErrorReports);
        }
    }

    /// <summary>
    /// Time zones offered in Settings.
    /// </summary>
    public List<TimezoneItem> TimeZones => TimezoneHelper.GetTimezoneItems();

    /// <summary>
    /// Stores the chosen zone id and pushes its Windows id to the date converter.
    /// </summary>
    public string TradingViewTimeZoneId {
        get => Settings.TradingViewTimeZoneId;
        set {
            Settings.TradingViewTimeZoneId = value;
            // When `FindTimezone` finds no zone, the `?.` makes the converter's id null rather
            // than throwing.
            EvtaRia.Converters.DateTimeZone.TimeZoneId =
                TimezoneHelper.FindTimezone(value)?.WindowsId;
            RaisePropertyChanged(() => TradingViewTimeZoneId);
        }
    }

    public ICommand SendErrorLogCommand {
        get {
            // A new command object is built on each read of the property; the bug report opens as
            // a sub-dialog over this one.
            return new RelayCommand(async () => {
                var bugReportDialog = new TitledDialogViewModel(
                    new BugReportDialogViewModel().BuildUp(false), false);
                await Dialog.SubDialog.ShowDialog(bugReportDialog, false, null, true, false, default(Thickness));
            });
        }
    }

    public ICommand ShowFeedbackDialogCommand {
        get {
            return new RelayCommand(async () => {
                var feedbackDialog = new TitledDialogViewModel(
                    new FeedbackDialogViewModel().BuildUp(false), false);
                await Dialog.SubDialog.ShowDialog(feedbackDialog, false, null, true, false, default(Thickness));
            });
        }
    }

    public ICommand ResetAllDataCommand {
        get {
            return new RelayCommand(async () => {
                // The catch logs and swallows failures inside the async lambda, so a failed reset
                // or restart does not escape onto the UI thread.
                try {
                    var message = Loc.Get("Settings.Common.RestartConfirm");
                    var textMessageDialogViewModel = new TextMessageDialogViewModel(
                        message,
                        MessageBoxButton.YesNo, MessageBoxImage.Question
                    ).BuildUp(false);
                    await Dialog.SubDialog.ShowDialog(textMessageDialogViewModel, false, null, true, false, default(Thickness));
                    // Any answer other than Yes, including closing the prompt, leaves data
                    // untouched.
                    if (textMessageDialogViewModel.Result == MessageBoxResult.Yes) {
                        await DataCleanUpRequestsService.ResetSettings();
                        // Schedules the relaunch for after exit; closing the main window
                        // afterwards is what ends the process so the relaunch can run.
                        await UpdateManager.RestartAppWhenExited();
                        Application.Current.MainWindow?.Close();
                    }
                } catch (Exception e) {
                    _logger.LogError(e, "Common settings vm reset all data");
                }
            });
        }
    }

    public ICommand ResetCacheCommand {
        get {
            return new RelayCommand(async () => {
                try {
                    var message = Loc.Get("Settings.Common.RestartConfirm");
                    var textMessageDialogViewModel = new TextMessageDialogViewModel(
                        message,
                        MessageBoxButton.YesNo, MessageBoxImage.Question
                    ).BuildUp(false);
                    await Dialog.SubDialog.ShowDialog(textMessageDialogViewModel, false, null, true, false, default(Thickness));
                    if (textMessageDialogViewModel.Result == MessageBoxResult.Yes) {
                        // Same confirm, clean-up, restart and close sequence as the full reset,
                        // but it clears only the cache.
                        await DataCleanUpRequestsService.ResetCache();
                        await UpdateManager.RestartAppWhenExited();
                        Application.Current.MainWindow?.Close();
                    }
                } catch (Exception e) {
                    _logger.LogError(e, "Common settings vm reset cache");
                }
            });
        }
    }

    ICommand _updateNowCommand;

    /// <summary>
    /// Created once and cached, unlike the other commands, so WPF keeps re-querying the same
    /// instance's canExecute.
    /// </summary>
    public ICommand UpdateNowCommand => _updateNowCommand ?? (_updateNowCommand = new DelegateCommand(
        execute: () => {
            // Starts the update; requesting a requery makes WPF call canExecute again so the
            // button can follow `IsNewVersionApplied`.
            UpdateService.ApplyUpdateAsync();
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        },
        canExecute: () => !(String.IsNullOrEmpty(this.UpdateService.NewAvailableVersion()) ||
                            this.UpdateService.NewAvailableVersion() == Application.Current.FindResource("Unknown").ToString() ||
                            this.UpdateService.IsNewVersionApplied)));


    /// <inheritdoc />
    protected override Task OnLoaded() {
        // Each of the three notification types maps to one update event: a version is available,
        // no update exists, or an update was applied.
        TriggerService.Subscribe<TextNotification>(this, OnAvailableUpdateTrigger);
        TriggerService.Subscribe<ValueChangedNotification>(this, OnNotAvailableUpdateTrigger);
        TriggerService.Subscribe<AppNotification>(this, OnApplyUpdateTrigger);

        // Copies the state as it is now, so the dialog is correct even when the notifications
        // fired before it was loaded.
        NewAvailableVersion = UpdateService.NewAvailableVersion();
        IsNewVersionApplied = UpdateService.IsNewVersionApplied;

        return base.OnLoaded();
    }

    private void OnApplyUpdateTrigger(AppNotification obj) {
        // Collapsed also frees the header's layout space, while the "no update" handler uses
        // Hidden, which keeps it.
        GuiUtils.Invoke(() => { Dialog.HeaderText.Visibility = Visibility.Collapsed; }, true);
        IsNewVersionApplied = UpdateService.IsNewVersionApplied;
    }

    private void OnNotAvailableUpdateTrigger(ValueChangedNotification args) {
        // A "no update" notification hides only the update section, not the whole dialog.
        GuiUtils.Invoke(() => { Dialog.HeaderText.Visibility = Visibility.Hidden; }, true);
    }

    private void OnAvailableUpdateTrigger(TextNotification args) {
        // The notification's message text is taken as the version string itself.
        NewAvailableVersion = args.GetMessage();
    }

    public override object Icon => FlatIcon.Get("SettingsIcon");

    public override string Title => Loc.Get("Settings.Common.Title");

    /// <summary>
    /// Static, so the flag is shared by every instance and stays true for the rest of the process
    /// once set; reopening the dialog still shows the restart prompt.
    /// </summary>
    static bool isRestartNeededForLanguage;

    /// <summary>
    /// Languages the user can pick, in the picker's row order.
    /// </summary>
    public IReadOnlyList<LanguageInfo> AvailableLanguages => Loc.Current.AvailableLanguages;

    /// <summary>
    /// The persisted user language, or the first available one when the
    /// stored code matches none. Choosing a different one persists it,
    /// switches the localized texts and asks for a restart.
    /// </summary>
    public LanguageInfo SelectedLanguage {
        get {
            var code = Settings.Language;
            // Linear, case-insensitive match: a stored "DE" selects an entry whose code is "de".
            foreach (var lang in AvailableLanguages) {
                if (string.Equals(lang.Code, code, StringComparison.OrdinalIgnoreCase)) {
                    return lang;
                }
            }
            // Null only when no languages are offered at all.
            return AvailableLanguages.Count > 0 ? AvailableLanguages[0] : null;
        }
        set {
            // Null is ignored, which shields the setting from a picker clearing its selection.
            if (value == null) {
                return;
            }
            // Picking the language already stored changes nothing and does not set the restart
            // flag.
            if (String.Equals(Settings.Language, value.Code, StringComparison.OrdinalIgnoreCase)) {
                return;
            }

            // Order: persist the code, switch the live texts, set the flag, then notify both bound
            // properties.
            Settings.Language = value.Code;
            Loc.Current.SetLanguage(value.Code);
            isRestartNeededForLanguage = true;
            RaisePropertyChanged(() => SelectedLanguage);
            RaisePropertyChanged(() => IsRestartNeededForLanguage);
        }
    }

    /// <summary>
    /// True once the language has been changed in this process.
    /// </summary>
    public bool IsRestartNeededForLanguage => isRestartNeededForLanguage;

    /// <summary>
    /// Restarts the application so a changed language is loaded.
    /// </summary>
    public ICommand RestartCommand {
        get {
            return new DelegateCommand(
                execute: RestartApp
            );
        }
    }

    /// <summary>
    /// async void, since it serves as a command delegate; the restart is scheduled before shutdown,
    /// which ends the process directly instead of closing the main window.
    /// </summary>
    async void RestartApp() {
        await UpdateManager.RestartAppWhenExited();
        Application.Current.Shutdown();
    }


}
