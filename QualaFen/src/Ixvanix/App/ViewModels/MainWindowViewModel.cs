/*
 * Drives the main tabbed window. It restores and stores window size, position, maximized state and
 * close-to-tray behavior through one cached settings object, builds the localized main menu and
 * tray menu, and opens feature pages as tabs. Services arrive through settable properties, not the
 * constructor, so OnBuiltUp and the other handlers rely on them already being assigned. The loaded
 * handler shows an initialization dialog. InitMainWindow wires menus, the first tab, triggers,
 * shortcuts and window messages. Closing releases shortcuts and finalizes module services, and the
 * closed handler drops trigger subscriptions and exits the process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ixvanix.App.Models;
using Ixvanix.App.Services;
using Ixvanix.App.ViewModels.Chrome;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Notifications.Workspaces;
using Ixvanix.Requests.Requests;
using Autofac;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;
using EvtaRia.Controls.TabsControl;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using EvtaRia.Views;
using Image = System.Windows.Controls.Image;


namespace Ixvanix.App.ViewModels
{
    public partial class MainWindowViewModel : TabbedWindowViewModel, IBuildUpInitialize
    {
        /// <summary>
        /// Backing caches for the lazy CommonSettings and DebugSettings properties; they stay null
        /// until first read.
        /// </summary>
        private SettingsCommon settingsCommon;
        private SettingsDebug settingsDebug;
        /// <summary>
        /// Start-up options; only BadShortcutDetected is read here, to warn about an outdated
        /// shortcut.
        /// </summary>
        private readonly BrowseVerb options;
        /// <summary>
        /// Window given at construction; OnBuiltUp applies saved state to it and RegisterShortcuts
        /// attaches shell integration to it.
        /// </summary>
        private readonly TabbedWindow mainWindow;

        /// <summary>
        /// Filled through the public setters below, so the lazy settings properties and every
        /// handler that logs or subscribes need them assigned first.
        /// </summary>
        private ILogger<MainWindowViewModel> _logger;
        private ISettingService _settingsService;
        private ITriggerService _triggerService;
        private IUpdateService _updateService;
        private IChromeNotificationRequestsService _chromeNotificationService;
        private NotificationService notifications;
        private SettingsPopupChromeVm _settingsPopupChromeVm;
        private IEnumerable mainMenuItems;
        private ShortcutBinder _shortcutBinder;

        /// <summary>
        /// Only stores its arguments; no settings are read here because SettingsService is not
        /// assigned yet.
        /// </summary>
        public MainWindowViewModel(BrowseVerb options, TabbedWindow window)
        {
            this.options = options;
            mainWindow = window;
        }

        /// <summary>
        /// First read fetches SettingsCommon from SettingsService and caches it, so the window
        /// property setters below all write into that one instance.
        /// </summary>
        private SettingsCommon CommonSettings => settingsCommon ?? (settingsCommon = SettingsService.GetSettings<SettingsCommon>());

        private SettingsDebug DebugSettings => settingsDebug ?? (settingsDebug = SettingsService.GetSettings<SettingsDebug>());
        public ILogger<MainWindowViewModel> Logger { get => _logger; set => _logger = value; }

        public ISettingService SettingsService { get => _settingsService; set => _settingsService = value; }
        public ITriggerService TriggerService { get => _triggerService; set => _triggerService = value; }
        public IUpdateService UpdateService { get => _updateService; set => _updateService = value; }
        public IChromeNotificationRequestsService ChromeNotificationService
        {
            get => _chromeNotificationService;
            set => _chromeNotificationService = value;
        }

        public NotificationService Notifications { get => notifications; private set => notifications = value; }

        public SettingsPopupChromeVm SettingsPopupChromeVm { get => _settingsPopupChromeVm; private set => _settingsPopupChromeVm = value; }

        /// <summary>
        /// Each read of these command properties builds a new DelegateCommand; ShowDialog selects
        /// an already open tab of the same type instead of opening a second one.
        /// </summary>
        public ICommand ShowSettingsCommand => new DelegateCommand(() => ShowDialog(typeof(SettingsDialogViewModel)));
        public ICommand ConnectAssistantCommand => new DelegateCommand(() => ConnectAssistantDialog());

        public ICommand CloseCommand => new DelegateCommand(() => Close());

        public ICommand AboutCommand => new DelegateCommand(() => base.Window.SubDialogOverlay.ShowDialog(new AboutDialogViewModel(), false));

        /// <summary>
        /// The feedback view model is built up first, then wrapped in a titled dialog on the
        /// sub-dialog overlay.
        /// </summary>
        public ICommand FeedbackCommand => new DelegateCommand(() => base.Window.SubDialogOverlay.ShowDialog(new TitledDialogViewModel(ContainerExtensions.BuildUp(new FeedbackViewModel())), false));

        /// <summary>
        /// SeqEndpoint is read from debug settings when the command runs, not when it is bound.
        /// </summary>
        public ICommand ShowLogsAppCommand => new DelegateCommand(() => OpenSeqLogs(DebugSettings.SeqEndpoint));

        /// <summary>
        /// The address comes in as the command parameter; GetMainMenuItems supplies one per extra
        /// app entry.
        /// </summary>
        public ICommand OpenAppWebPageCommand => new DelegateCommand<string>(url => OpenBrowser(url));

        public ICommand ShowMultiChartsCommand => new DelegateCommand(() => ShowDialog(typeof(MultiChartViewModel)));

        public ICommand ShowScreenerCommand => new DelegateCommand(() => ShowDialog(typeof(ScreenerViewModel)));

        public ICommand ShowAlertsCommand => new DelegateCommand(() => ShowDialog(typeof(AlertsViewModel)));

        /// <summary>
        /// Used only by the tray context menu.
        /// </summary>
        private ICommand ShowAppCommand => new DelegateCommand(ShowWindow);
        private ICommand ExitCommand => new DelegateCommand(() => Close());
        public override string AppName => "QualaFen";

        public override BitmapFrame Icon => BitmapFrame.Create(new Uri($"pack://application:,,,/QualaFen;component/Resources/logo.ico"));

        public override ImageSource TrayIcon => new BitmapImage(new Uri($"pack://application:,,,/QualaFen;component/Resources/logo.ico"));

        /// <summary>
        /// A new menu is built on every read.
        /// </summary>
        public override System.Windows.Controls.ContextMenu TrayContextMenu => GetTrayContextMenu();

        private System.Windows.Controls.ContextMenu GetTrayContextMenu()
        {
            return new System.Windows.Controls.ContextMenu()
            {
                Items =
                {
                    MenuItemFactory.Create(Loc.Get("Main.Open"), ShowAppCommand),
                    MenuItemFactory.Create(Loc.Get("Main.Quit"), ExitCommand),
                }
            };
        }

        public override BitmapImage Logo => new BitmapImage(new Uri("pack://application:,,,/QualaFen;component/Resources/logo-vertical-white.png"));

        /// <summary>
        /// Unsaved geometry falls back to 800 by 500 at position 0,0.
        /// </summary>
        public override double Width
        {
            get => CommonSettings.MainWindowWidth ?? 800;
            set => CommonSettings.MainWindowWidth = value;
        }

        public override double Height
        {
            get => CommonSettings.MainWindowHeight ?? 500;
            set => CommonSettings.MainWindowHeight = value;
        }

        public override double Top
        {
            get => CommonSettings.MainWindowTop ?? 0;
            set => CommonSettings.MainWindowTop = value;
        }

        public override double Left
        {
            get => CommonSettings.MainWindowLeft ?? 0;
            set => CommonSettings.MainWindowLeft = value;
        }

        /// <summary>
        /// Defaults to true when unsaved, while OnBuiltUp treats an unsaved value as not maximized
        /// and centers the window instead.
        /// </summary>
        public override bool IsMaximized
        {
            get => CommonSettings.MainWindowIsMaximized ?? true;
            set => CommonSettings.MainWindowIsMaximized = value;
        }

        /// <summary>
        /// Closing to tray stays off unless the setting is true.
        /// </summary>
        public override bool CloseToTray
        {
            get => CommonSettings.MinimizeToTray ?? false;
            set => CommonSettings.MinimizeToTray = value;
        }

        public override IEnumerable MainMenuItems { get => mainMenuItems; set => mainMenuItems = value; }

        /// <summary>
        /// Creates a fresh overlay and shows the initialization dialog on it statically; when that
        /// dialog closes, every dialog on the overlay is closed. The null-conditional calls mean a
        /// missing overlay shows nothing.
        /// </summary>
        protected override void OnMainWindowLoaded(RoutedEventArgs obj)
        {
            DialogsControl dialogsControl = SubDialogOverlay.GetDialogsOverlay();
            SubDialogOverlay dialogsOverlay = dialogsControl.Create();
            InitializationDialogViewModel viewModel = new InitializationDialogViewModel(this);
            viewModel.Closed += (sender, args) => dialogsOverlay?.CloseAll();
            dialogsOverlay?.ShowStaticDialog(viewModel, true);
        }

        /// <summary>
        /// Runs synchronously and always returns a completed task. Any exception is logged and the
        /// rest of the setup is skipped. The tab control is handed to TabsControlManager before the
        /// first multi-chart tab is opened.
        /// </summary>
        public Task InitMainWindow()
        {
            try
            {

                base.Window.MainMenu.FooterDataTemplate = (DataTemplate)Application.Current.FindResource("FooterDataTemplate");
                Notifications = new NotificationService().BuildUp();
                TabsControlManager.Instance.SetControl(base.TabControl);
                MainMenuItems = GetMainMenuItems();
                RaisePropertyChanged(() => MainMenuItems);
                TabsControlManager.Instance.NewTabClicked += (sender, e) => OpenNewTab(sender);

                SettingsPopupChromeVm = new SettingsPopupChromeVm().BuildUp();
                ((CustomChromeWindow)base.Window).AdditionalButtonsContainer.Children.Add(new WindowChromeButtons(this));

                // Opens a default multi-chart tab with a null workspace id, unlike OpenWorkspace,
                // which passes one.
                TabsControlManager.Instance.Open(new MultiChartViewModel(null).BuildUp(), null, true);

                // Copies skin changes back into the common settings; the three trigger
                // subscriptions below are removed by UnsubscribeFromAll when the window closes.
                AppSkin.Current.SkinChanged += (sender, e) => settingsCommon.Skin = AppSkin.Current.Skin;
                _triggerService.Subscribe<SkinChangedTrigger>(this, OpenSettingsPage);
                _triggerService.Subscribe<OpenWorkspaceInNewTab>(this, OpenWorkspace);
                _triggerService.Subscribe<ExternalTrigger>(this, OnExternalTrigger);

                RegisterCustomMessages();
                RegisterShortcuts();
                // Shows an error notification in the window chrome when the app was started from
                // an outdated shortcut.
                if (options.BadShortcutDetected)
                {
                    var title = Loc.Get("Update.OutdatedShortcutTitle");
                    var body = Loc.Get("Update.OutdatedShortcutBody");
                    ChromeNotificationService.Add(ChromeNotificationType.Error, title, body);
                }

                // Started without awaiting, so exceptions from the returned task never reach this
                // catch block.
                _ = InitializeLocalApiAsync();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Main window view model load");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns early when there is no application main window, which also skips shell
        /// integration. The navigation shortcuts reuse the main menu's commands, and the binder is
        /// kept so closing can dispose it.
        /// </summary>
        private void RegisterShortcuts()
        {
            Window window = Application.Current.MainWindow;
            if (window == null)
                return;

            _shortcutBinder = new ShortcutBinder(window)
                .Bind("Nav.GoToCharts", ShowMultiChartsCommand, null)
                .Bind("Nav.GoToScreener", ShowScreenerCommand, null)
                .Bind("Nav.GoToAlerts", ShowAlertsCommand, null)
                .Bind("Nav.OpenSettings", ShowSettingsCommand, null);
            _shortcutBinder.Apply();
            ShellIntegration.Attach(mainWindow);
        }

        /// <summary>
        /// Registers a named window message; when it arrives on the main window's message window,
        /// the handler shows this window on the UI thread.
        /// </summary>
        private void RegisterCustomMessages()
        {
            WindowProcUtil.RegisterCustomMessages("WND_IXVANIX_OPEN");

            CustomChromeWindow mainWindow = Application.Current.MainWindow as CustomChromeWindow;
            //The true Main Window.
            if (mainWindow != null)
            {
                mainWindow.MsgWnd.CustomMessage += (o, e) =>
                {
                    // Looks the view model up from the window's DataContext each time a message
                    // arrives, instead of capturing it once.
                    var vm = ((Window)Window).DataContext as TabbedWindowViewModel;
                    if (e.MessageId == "WND_IXVANIX_OPEN")
                        GuiUtils.Invoke(() => vm?.ShowWindow(), true);
                };
            }
        }

        /// <summary>
        /// Rebuilt from scratch on every call so labels use the current language, with localized
        /// titles upper-cased. The more-apps submenu has no command of its own and is flagged as
        /// highlighted. Each of its children passes its address to OpenAppWebPageCommand as the
        /// parameter.
        /// </summary>
        private List<MenuItem> GetMainMenuItems()
        {
            List<MenuItem> mainMenuItems = new List<MenuItem>
            {
                MenuItemFactory.Create(Loc.ToUpper(Loc.Get("Main.Charts")), ShowMultiChartsCommand, FlatIcon.Get("MultiChartsIcon")),
                MenuItemFactory.Create(Loc.ToUpper(Loc.Get("Main.Screener")), ShowScreenerCommand, FlatIcon.Get("ScreenerIcon")),
                MenuItemFactory.Create(Loc.ToUpper(Loc.Get("Alerts.Page.Title")), ShowAlertsCommand, FlatIcon.Get("AlertIcon")),
                MenuItemFactory.Create(Loc.ToUpper(Loc.Get("Mcp.Connect.Title")), ConnectAssistantCommand, FlatIcon.Get("AiIcon")),
                MenuItemFactory.Create(Loc.ToUpper(Loc.Get("Main.Settings")), ShowSettingsCommand, FlatIcon.Get("SettingsIcon")),
                MenuItemFactory.Create(Loc.ToUpper(Loc.Get("Main.Feedback")), FeedbackCommand, FlatIcon.Get("FeedBackIcon")),
            };
            var moreMenu = MenuItemFactory.Create(Loc.ToUpper(Loc.Get("Main.MoreApps")), null, FlatIcon.Get("WindowsIcon"));
            moreMenu.Items.Add(MenuItemFactory.Create("FTPIE", OpenAppWebPageCommand, GetImage("ftpie"), "https://app-one.example?referrer=qualafen"));
            moreMenu.Items.Add(MenuItemFactory.Create("BACKUPKIT", OpenAppWebPageCommand, GetImage("backupkit"), "https://app-two.example?referrer=qualafen"));
            moreMenu.Items.Add(MenuItemFactory.Create("RSSLY", OpenAppWebPageCommand, GetImage("rssly"), "https://app-three.example?referrer=qualafen"));
            moreMenu.Items.Add(MenuItemFactory.Create("SNOQ", OpenAppWebPageCommand, GetImage("snoq"), "https://app-four.example?referrer=qualafen"));
            moreMenu.IsHighlightedItem = true;
            mainMenuItems.Add(moreMenu);

            mainMenuItems.Add(MenuItemFactory.Create(Loc.ToUpper(Loc.Get("Main.About")), AboutCommand, FlatIcon.Get("AboutIcon")));
            mainMenuItems.Add(MenuItemFactory.Create(Loc.ToUpper(Loc.Get("Main.Close")), CloseCommand));

            return mainMenuItems;
        }

        /// <summary>
        /// Replacing the list and raising change notification makes the bound menu show the new
        /// language.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            MainMenuItems = GetMainMenuItems();
            RaisePropertyChanged(() => MainMenuItems);
        }

        private Image GetImage(string name)
        {
            return new Image { Source = new BitmapImage(new Uri($"pack://application:,,,/QualaFen;component/Resources/images/apps/{name}.png")) };
        }

        /// <summary>
        /// Unsubscribes triggers, disposes the message window while ignoring errors, then schedules
        /// a forced kill after 10 seconds. Because Environment.Exit(0) sits in finally, the process
        /// exits with code 0 even when scheduling the kill throws and is logged.
        /// </summary>
        protected override void OnMainWindowClosed()
        {
            TriggerService.UnsubscribeFromAll(true);
            try
            {
                ((CustomChromeWindow)base.Window)?.MsgWnd?.Dispose();
            }
            catch
            {

            }
            try
            {
                //kill the app if it doesn't close gracefully
                ShutdownHelper.KillIn(TimeSpan.FromSeconds(10));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Main window view model closed");
                return;
            }
            finally
            {
                System.Environment.Exit(0);
            }
           
        }

        /// <summary>
        /// Disposes shortcuts first, then asks the container's modules lifetime service to finalize
        /// services. Failures are logged and do not cancel closing, since e is never changed.
        /// </summary>
        protected override void OnMainWindowClosing(CancelEventArgs e)
        {
            _shortcutBinder?.Dispose();
            try
            {
                ContainerService.GetContainer().Resolve<Ixvanix.Common.IModulesLifetimeService>().FinalizeServices();                
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Main vew model closing");
            }

        }

        /// <summary>
        /// Selects and returns an open tab of this type instead of opening a duplicate. Otherwise
        /// the type is created through its parameterless constructor, built up and opened. A
        /// creation failure is logged and null is returned.
        /// </summary>
        private DialogViewModel ShowDialog(Type dialogType)
        {
            try
            {
                if (TabsControlManager.Instance.IsOpen(dialogType))                
                    return TabsControlManager.Instance.Select(dialogType) as DialogViewModel;                

                var dialog = ContainerExtensions.BuildUp(Activator.CreateInstance(dialogType)) as DialogViewModel;
                TabsControlManager.Instance.Open(dialog);
                return dialog;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Main view model open tab");
            }
            return null;
        }

        /// <summary>
        /// Unlike ShowDialog, opens a new logs tab on every call without checking for an existing
        /// one.
        /// </summary>
        private void OpenSeqLogs(string url)
        {           
            var vm = new LogsViewModel(url).BuildUp();
            TabsControlManager.Instance.Open(vm);
        }

        /// <summary>
        /// Opens the assistant dialog through the trigger service rather than ShowDialog.
        /// </summary>
        private void ConnectAssistantDialog()
        {
            TriggerUtils.OpenDialog(TriggerService, typeof(ConnectAssistantViewModel));
        }

        /// <summary>
        /// Async void because it serves as a trigger callback; it waits for the settings tab to
        /// load before selecting the page the trigger names.
        /// </summary>
        private async void OpenSettingsPage(SkinChangedTrigger message)
        {
            if (ShowDialog(typeof(SettingsDialogViewModel)) is SettingsDialogViewModel settings)
            {
                await settings.WaitUntilLoaded();
                settings.SelectPage(message.GetPage());
            }
        }

        /// <summary>
        /// Converts external triggers to the skin-changed form so they reuse the settings page
        /// path.
        /// </summary>
        private void OnExternalTrigger(ExternalTrigger trigger)
        {
            OpenSettingsPage(trigger.ToSkinChangedTrigger());
        }

        /// <summary>
        /// Opens a new tab for the workspace id without checking whether one is already open.
        /// </summary>
        private void OpenWorkspace(OpenWorkspaceInNewTab notification)
        {
            TabsControlManager.Instance.Open(new MultiChartViewModel(notification.Id).BuildUp());
        }

        /// <summary>
        /// Runs once built up, when SettingsService is available. A saved true maximizes the
        /// window, a saved false keeps the default placement, and no saved value centers it. The
        /// StateChanged handler then records each maximize or restore into the settings.
        /// </summary>
        public void OnBuiltUp()
        {
            if (CommonSettings.MainWindowIsMaximized ?? false)
                mainWindow.WindowState = WindowState.Maximized;
            else if (!CommonSettings.MainWindowIsMaximized.HasValue)
                mainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            mainWindow.StateChanged += (sender, e) => CommonSettings.MainWindowIsMaximized = mainWindow.WindowState == WindowState.Maximized;
        }
    }
}
