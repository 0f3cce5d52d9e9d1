/*
 * Drives the settings popup in the window chrome. Setting IsOpen shows or hides a popup that is
 * created on first use and kept in the shared popup overlay; closing the overlay from elsewhere
 * also closes it. Theme toggles switch the application skin, and both toggle properties always
 * read from that skin, so they stay in step. Each command either opens a dialog or pushes a
 * navigation message, and then closes the popup. A promoted app tile is picked at random when the
 * view model is built up and again each time the popup opens.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.Localization;
using GalaSoft.MvvmLight;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using EvtaRia.Views;
using QualaFen.Views;

namespace Ixvanix.App.ViewModels.Chrome
{
    public class SettingsPopupChromeVm : ViewModelBase, IBuildUpInitialize
    {
        private bool _isOpen;
        /// <summary>
        /// One static generator is shared by all instances.
        /// </summary>
        private static readonly Random Random = new Random();
        /// <summary>
        /// Created on the first OpenPopup call and reused afterwards.
        /// </summary>
        private SettingsChromePopup? _settingsOverlay;
        private List<LinkTile>? _apps;
        private LinkTile? _currentApp;
        private ITriggerService _triggerService;
        private ISettingService _settingsService;
        private string? _appName;

        public ITriggerService TriggerService
        {
            get { return _triggerService; }
            set { _triggerService = value; }
        }

        public ISettingService SettingsService
        {
            get { return _settingsService; }
            set { _settingsService = value; }
        }

        // Properties
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                // Returning on an unchanged value means OpenPopup runs only on a real open or
                // close transition.
                if (value == _isOpen)
                {
                    return;
                }

                _isOpen = value;
                RaisePropertyChanged(nameof(IsOpen));
                // OpenPopup reads IsOpen to choose between show and hide, so the field must be set
                // first.
                OpenPopup();
            }
        }

        public bool IsDarkMode
        {
            get { return AppSkin.Current.IsDark; }
            set
            {
                // Setting false switches to the light skin. Both toggles are then raised, because
                // both are derived from the same skin.
                AppSkin.Current.ChangeSkin(value ? "Dark" : "Light");
                RaisePropertyChanged(nameof(IsDarkMode));
                RaisePropertyChanged(() => IsLightMode);
                SetTheme();
            }
        }

        public bool IsLightMode
        {
            get { return AppSkin.Current.IsLight; }
            set
            {
                AppSkin.Current.ChangeSkin(value ? "Light" : "Dark");
                RaisePropertyChanged(nameof(IsLightMode));
                RaisePropertyChanged(() => IsDarkMode);
                SetTheme();
            }
        }

        /// <summary>
        /// Prefixes the provider's version with "v".
        /// </summary>
        public string Version => $"v{AppInfoProvider.Instance.Version}";

        /// <summary>
        /// Product name shown in the About card.
        /// </summary>
        public string AppName
        {
            get { return _appName; }
            private set { _appName = value; }
        }

        public LinkTile? CurrentApp
        {
            get { return _currentApp; }
            private set
            {
                // Equals handles null, and no change is raised when the same tile is picked again.
                if (Equals(value, _currentApp)) return;
                _currentApp = value;
                RaisePropertyChanged(nameof(CurrentApp));
            }
        }

        /// <summary>
        /// Each getter builds a new DelegateCommand on every read.
        /// </summary>
        public ICommand OpenSettingsCommand => new DelegateCommand(OpenSettingsDialog);
        public ICommand OpenAboutCommand => new DelegateCommand(OpenAboutDialog);
        public ICommand OpenPromotedAppCommand => new DelegateCommand(OpenPromotedApp);
        public ICommand ConnectAssistantCommand => new DelegateCommand(OpenConnectAssistantDialog);
        public ICommand ReportBugCommand => new DelegateCommand(OpenReportBugDialog);
        public ICommand SetLightThemeCommand => new DelegateCommand(SetLightTheme);
        public ICommand SetDarkThemeCommand => new DelegateCommand(SetDarkTheme);

        private void OpenPromotedApp()
        {
            // Always navigate to a URL.
            if (CurrentApp == null) return;
            // The tile's URL is handed to Process.Start.
            Process.Start(CurrentApp.Url);
        }

        private void OpenReportBugDialog()
        {
            var dialog = new BugReportDialogViewModel().BuildUp();
            // If there is no global overlay, no dialog is shown, but the popup still closes.
            SubDialogOverlay.GetGlobalOverlay()?.ShowDialog(new TitledDialogViewModel(dialog));

            IsOpen = false;
        }

        private void OpenAboutDialog()
        {
            var dialog = new AboutViewModel().BuildUp();
            SubDialogOverlay.GetGlobalOverlay()?.ShowDialog(dialog);

            IsOpen = false;
        }

        private void OpenPopup()
        {
            var overlay = PopupService.GetOverlay();
            // The null check runs the creation and the ClosedAll subscription only once per
            // instance.
            if (_settingsOverlay == null)
            {
                _settingsOverlay = new SettingsChromePopup
                {
                    Visibility = Visibility.Collapsed,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(0, 15, 270, 0),
                    DataContext = this
                };
                overlay.Add(_settingsOverlay);
                PopupService.GetOverlay().ClosedAll += OverlayOnClosedAll;
            }

            if (IsOpen)
            {
                // A new tile is picked before the popup becomes visible, so each opening can show
                // a different app.
                EnsurePromotedApps();
                overlay.HideAll(_settingsOverlay);
                _settingsOverlay.Visibility = Visibility.Visible;
                overlay.ShowClosingBorder();
            }
            else
            {
                // Hidden rather than removed, so the same element is reused on the next opening.
                _settingsOverlay.Visibility = Visibility.Hidden;
                overlay.HideClosingBorder();
            }

            // Refreshes both toggles, so a skin changed elsewhere while the popup was closed is
            // shown correctly.
            RaisePropertyChanged(() => IsDarkMode);
            RaisePropertyChanged(() => IsLightMode);

            // The returned task is not awaited; with no await inside, LoadAppName completes
            // synchronously.
            LoadAppName();
        }

        private void OverlayOnClosedAll(object? sender, UIElement e)
        {
            // An event for the popup itself is ignored; any other element closes the popup, which
            // in turn runs OpenPopup to hide it.
            if (e == _settingsOverlay) return;
            IsOpen = false;
        }

        private void OpenSettingsDialog()
        {
            // No target type is set here, unlike the assistant command, which targets
            // AssistantViewModel.
            TriggerService.Push(new NavigateMessage());
            IsOpen = false;
        }

        private void OpenConnectAssistantDialog()
        {
            // Open Settings on the assistant page.
            var message = new NavigateMessage();
            message.SetTargetType(typeof(AssistantViewModel));
            TriggerService.Push(message);
            IsOpen = false;
        }

        private void SetTheme()
        {
            // Reapplies whatever skin IsDarkMode currently reports.
            AppSkin.Current.ChangeSkin(IsDarkMode ? "Dark" : "Light");
        }

        private void SetTheme(bool dark)
        {
            // Used by the theme commands; it raises both toggles because each is derived from the
            // same skin.
            AppSkin.Current.ChangeSkin(dark ? "Dark" : "Light");
            RaisePropertyChanged(() => IsDarkMode);
            RaisePropertyChanged(() => IsLightMode);
        }

        public void OnBuiltUp()
        {
            // Gives the bindings an initial tile and name before the popup is first opened.
            EnsurePromotedApps();
            LoadAppName();
        }

        private async Task LoadAppName()
        {
            AppName = "QualaFen";
            RaisePropertyChanged(() => AppName);
        }

        private void EnsurePromotedApps()
        {
            // The default list is built once and cached for later openings.
            _apps = _apps ?? GetDefaultApps();
            
            // An empty list returns early, because Random.Next(0) gives 0 and indexing an empty
            // list would throw.
            if (_apps.Count == 0) return;

            // Pick a new random app each time we refresh
            var num = Random.Next(_apps.Count);
            // With the two default tiles, Next(2) returns 0 or 1, selecting either entry.
            CurrentApp = _apps[num];
        }

        private static List<LinkTile> GetDefaultApps()
        {
            var list = new List<LinkTile>();

            // Each tile holds a localized title and tagline, a link, an image path and an accent
            // colour.
            list.Add(new LinkTile(
                Loc.Get("Chrome.Promo.Try", "FTPie"),
                Loc.Get("Chrome.Promo.Ftpie.Tagline"),
                "https://promo-one.example?referrer=qualafen",
                "Resources/Images/Apps/ftpie.png",
                ToColor("#2ECC71"))
            );
            list.Add(new LinkTile(
                Loc.Get("Chrome.Promo.Try", "BackupKit"),
                Loc.Get("Chrome.Promo.Backupkit.Tagline"),
                "https://promo-two.example?referrer=qualafen",
                "Resources/Images/Apps/backupkit.png",
                ToColor("#6366F1"))
            );

            return list;
        }

        private static Color ToColor(string hex)
        {
            // ColorConverter parses the hex string; a six-digit value such as "#2ECC71" yields an
            // opaque Color with alpha 255.
            return (Color)ColorConverter.ConvertFromString(hex);
        }

        private void SetLightTheme()
        {
            // Routes through SetTheme(bool) so both toggles are notified after the change.
            SetTheme(false);
        }

        private void SetDarkTheme()
        {
            SetTheme(true);
        }
    }
}
