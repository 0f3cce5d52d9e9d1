/*
 * Builds the main tabbed window of the app: window geometry is read from and written back to the
 * common settings, the header and tray menus are built, and navigation commands open or focus
 * tabs. The constructor hooks the custom "open" window message, after which OnBuiltUp restores the
 * window state and InitializeAsync wires up tabs, chrome buttons, trigger subscriptions and key
 * bindings, then starts the update check. OnMainWindowLoaded builds the header menu model that
 * RefreshHeaderMenu fills. On closing, module services are finalized, and once closed, the process
 * is ended.
 */
using Ixvanix.App.ViewModels;
using Ixvanix.App.ViewModels.Other;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.Localization;
using Ixvanix.Models;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Requests;
using Ixvanix.Requests.Notifications;
using Ixvanix.Requests.Notifications.Workspaces;
using Ixvanix.App.Models;
using EvtaRia.Controls;
using EvtaRia.Controls.TabsControl;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using EvtaRia.Views;
using Autofac;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using RalroRel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Ixvanix.App.ViewModels.Chrome;
using QualaFen.Views;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataFormats = System.Windows.Forms.DataFormats;
using Image = System.Windows.Controls.Image;
using MenuItem = EvtaRia.Misc.MenuItem;
using MessageBox = System.Windows.MessageBox;

public sealed partial class MainWindowViewModel : TabbedWindowViewModel, IBuildUpInitialize
{
    #region Fields

    /// <summary>
    /// Loaded lazily by GetSettings and cached, so every geometry property reads and writes the
    /// same settings instance.
    /// </summary>
    private SettingsCommon _settings;
    private SettingsDebug _settingsDebug;
    private readonly BrowseVerb _browseVerb;
    private readonly TabbedWindow _window;
    private ILogger<MainWindowViewModel> _logger;
    private ISettingService _settingsService;
    private ITriggerService _triggerService;
    private IUpdateChecker _updateService;
    private IChromeNotificationRequestsService _chromeNotificationService;
    private NotificationCenter _notifications;
    /// <summary>
    /// Created in InitializeAsync; null until then.
    /// </summary>
    public SettingsPopupChromeVm SettingsPopupChromeVm { get; private set; }
    private DropdownMenuModel _headerMenu;
    /// <summary>
    /// Kept so OnMainWindowClosing can dispose the bindings made in InitKeyBindings.
    /// </summary>
    private CommandBindingsManager _keyBindings;

    #endregion

    #region Constructors

    public MainWindowViewModel(BrowseVerb browseVerb, TabbedWindow window)
    {
        _browseVerb = browseVerb;
        _window = window;

        // Runs before property injection, so only the window passed in is used here; Logger and
        // the services are not yet available.
        HookTrayMessageHandler(window);
    }

    #endregion

    #region Interface / Implementation

    /// <summary>
    /// SettingsService must already be injected when this first runs; the result is then cached for
    /// the lifetime of the view model.
    /// </summary>
    private SettingsCommon GetSettings() => _settings ?? (_settings = SettingsService.GetSettings<SettingsCommon>());
    private SettingsDebug GetSettingsDebug() => _settingsDebug ?? (_settingsDebug = SettingsService.GetSettings<SettingsDebug>());
    public ILogger<MainWindowViewModel> Logger { get => _logger; set => _logger = value; }
    public ISettingService SettingsService { get => _settingsService; set => _settingsService = value; }
    public ITriggerService TriggerService { get => _triggerService; set => _triggerService = value; }
    public IUpdateChecker UpdateService { get => _updateService; set => _updateService = value; }
    public IChromeNotificationRequestsService ChromeNotificationService { get => _chromeNotificationService; set => _chromeNotificationService = value; }
    public NotificationCenter Notifications { get => _notifications; private set => _notifications = value; }

    /// <summary>
    /// Each command property returns a new DelegateCommand on every read.
    /// </summary>
    public ICommand ShowSettingsCommand => new DelegateCommand(ShowSettings);
    public ICommand ConnectAssistantCommand => new DelegateCommand(ConnectAssistant);
    public ICommand CloseCommand => new DelegateCommand(Close);
    public ICommand AboutCommand => new DelegateCommand(ShowAbout);
    public ICommand FeedbackCommand => new DelegateCommand(SendFeedback);
    public ICommand ShowLogsAppCommand => new DelegateCommand(OpenAppLogs);
    public ICommand OpenAppWebPageCommand => new DelegateCommand<string>(OpenAppWebPage);
    public ICommand ShowMultiChartsCommand => new DelegateCommand(OpenMultiChartsClicked);
    public ICommand ShowScreenerCommand => new DelegateCommand(OpenScreenerClicked);
    public ICommand ShowAlertsCommand => new DelegateCommand(OpenAlertsClicked);
    public ICommand ShowTickerWallCommand => new DelegateCommand(TickerWallViewModel.OpenOrFocus);
    /// <summary>
    /// Reads a static counter kept by the ticker stream update type.
    /// </summary>
    public long TickerStreamMessages => Ixvanix.Requests.Notifications.WebSocket.TickerStreamUpdate.Received;
    ICommand ShowWindowCommand => new DelegateCommand(ShowWindow);

    ICommand QuitCommand => new DelegateCommand(Close);

    #endregion

    #region Properties

    public override string AppName => "QualaFen";

    public override BitmapFrame Icon => BitmapFrame.Create(new Uri("pack://application:,,,/QualaFen;component/Resources/logo.ico"));

    public override System.Windows.Media.ImageSource TrayIcon => new BitmapImage(new Uri("pack://application:,,,/QualaFen;component/Resources/logo.ico"));

    /// <summary>
    /// The tray menu is rebuilt on every read, so its labels follow the current language.
    /// </summary>
    public override ContextMenu TrayContextMenu => GetMainContextMenu();

    ContextMenu GetMainContextMenu()
    {
        return new ContextMenu
        {
            Items =
            {
                MenuItemFactory.Create(Loc.Get("Main.Open"), ShowWindowCommand),
                MenuItemFactory.Create(Loc.Get("Main.Quit"), QuitCommand)
            }
        };
    }

    public override BitmapImage Logo => new BitmapImage(new Uri("pack://application:,,,/QualaFen;component/Resources/logo-vertical-white.png"));

    /// <summary>
    /// Geometry defaults apply only while the setting is unset: 800 by 500 at the top-left corner.
    /// </summary>
    public override double Width
    {
        get => GetSettings().MainWindowWidth ?? 800;
        set => GetSettings().MainWindowWidth = value;
    }

    public override double Height
    {
        get => GetSettings().MainWindowHeight ?? 500;
        set => GetSettings().MainWindowHeight = value;
    }

    public override double Top
    {
        get => GetSettings().MainWindowTop ?? 0;
        set => GetSettings().MainWindowTop = value;
    }

    public override double Left
    {
        get => GetSettings().MainWindowLeft ?? 0;
        set => GetSettings().MainWindowLeft = value;
    }

    public override bool IsMaximized
    {
        // An unset value reads as maximized here, while OnBuiltUp treats unset as not maximized
        // and centers the window instead.
        get => GetSettings().MainWindowIsMaximized ?? true;
        set => GetSettings().MainWindowIsMaximized = value;
    }

    public override bool CloseToTray
    {
        get => GetSettings().MinimizeToTray ?? false;
        set => GetSettings().MinimizeToTray = value;
    }

    public override IEnumerable MainMenuItems
    {
        // Always empty, and the setter drops any value, because the header menu model built in
        // InitHeaderMenu carries the navigation items.
        get => Array.Empty<MenuItem>();
        set { }
    }

    protected override void OnMainWindowLoaded(RoutedEventArgs e)
    {
        // The header menu model must exist before RefreshHeaderMenu can fill it.
        InitHeaderMenu();
        DialogsControl overlayDialogs = SubDialogOverlay.GetDialogsOverlay();
        var dialogsOverlay = overlayDialogs.Create();

        var dialog = new InitializationDialogViewModel(this);
        // The second dialog is shown only after the initialization dialog closes; both go through
        // the same overlay, which may be null.
        dialog.Closed += (_, _) =>
        {
            dialogsOverlay?.ShowStaticDialog(new TitledDialogViewModel(new SnowflakeWaveDialog()), true);
        };

        dialogsOverlay?.ShowStaticDialog(dialog, true);
    }

    /// <summary>
    /// All work is synchronous; any exception is logged and swallowed, so the returned task always
    /// completes successfully.
    /// </summary>
    public Task InitializeAsync()
    {
        try
        {
            Notifications = new NotificationCenter().BuildUp();

            TabsControlManager.Instance.SetControl(TabControl);
            // Does nothing if OnMainWindowLoaded has not yet created the header menu model.
            RefreshHeaderMenu();
            TabsControlManager.Instance.NewTabClicked += (_, __) => MultiChartDialogViewModel.OpenEmptyPage();
            SettingsPopupChromeVm = new SettingsPopupChromeVm().BuildUp();

            ((CustomChromeWindow)Window).AdditionalButtonsContainer.Children.Add(new AdditionalChromeContent(this));
            // A multi-chart page with no workspace id is always opened as the first tab.
            TabsControlManager.Instance.Open(new MultiChartDialogViewModel(null).BuildUp());

            AppSkin.Current.SkinChanged += OnSkinChanged;

            // Handlers are registered with this view model as owner; OnMainWindowClosed removes
            // every subscription.
            TriggerService.Subscribe<NavigateMessage>(this, OnOpenSettings);
            TriggerService.Subscribe<OpenWorkspaceInNewTab>(this, OnOpenWorkspace);
            TriggerService.Subscribe<TypeSelectedNotification>(this, OnTypeSelected);

            HookOpenHandler();
            InitKeyBindings();

            // Tells the user about an outdated shortcut detected by the browse verb.
            if (_browseVerb.BadShortcutDetected)
            {
                ChromeNotificationService.Add(ChromeNotificationType.Warning, Loc.Get("Update.OutdatedShortcutTitle"),
                    Loc.Get("Update.OutdatedShortcutBody"));
            }

            // Started without awaiting; its result and any exception are not observed here.
            _ = CheckForInitialUpdateAsync();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Main window view model load");
        }

        return Task.CompletedTask;
    }

    private void InitKeyBindings()
    {
        Window window = Application.Current.MainWindow;
        // Without a main window, no key bindings or focus helper are attached and _keyBindings
        // stays null.
        if (window is null) return;

        _keyBindings = new CommandBindingsManager(window)
            .Bind("Nav.GoToCharts", ShowMultiChartsCommand)
            .Bind("Nav.GoToScreener", ShowScreenerCommand)
            .Bind("Nav.GoToAlerts", ShowAlertsCommand)
            .Bind("Nav.OpenSettings", ShowSettingsCommand);
        // Applies the four named bindings to the window.
        _keyBindings.RefreshBindings();
        TabbedWindowFocusHelper.Attach(_window);
    }

    private void HookTrayMessageHandler(TabbedWindow window)
    {
        try
        {
            // The same message name is registered again in HookOpenHandler; both handlers compare
            // incoming messages against this string.
            window.MsgWnd.RegisterCustomMessages("WND_IXVANIX_OPEN");
            window.MsgWnd.CustomMessage += MainWindow_CustomMessage;
        }
        catch (Exception ex)
        {
            // A failure here is only logged, so the window still opens without answering the
            // message.
            ErrorLogger.LogError("Startup open handler", ex);
        }
    }

    private void MainWindow_CustomMessage(object sender, CustomMessageArgs args)
    {
        // Other message ids are ignored; the window is shown through GuiUtils.Invoke.
        if (args.MessageId == "WND_IXVANIX_OPEN")
            GuiUtils.Invoke(ShowWindow, true);
    }

    private void HookOpenHandler()
    {
        WindowProcUtil.RegisterCustomMessages("WND_IXVANIX_OPEN");
        if (Application.Current.MainWindow is CustomChromeWindow mainWindow)
        {
            // Swaps the constructor's handler for MainWindow_OpenMessage so the main window's
            // message source has a single "open" handler.
            mainWindow.MsgWnd.CustomMessage -= MainWindow_CustomMessage;
            mainWindow.MsgWnd.CustomMessage += MainWindow_OpenMessage;
        }
    }

    private void MainWindow_OpenMessage(object sender, CustomMessageArgs args)
    {
        // Shows the window through whatever view model is bound to the window's DataContext rather
        // than through this instance.
        var mainViewModel = ((FrameworkElement)Window).DataContext as TabbedWindowViewModel;
        if (args.MessageId == "WND_IXVANIX_OPEN")
            GuiUtils.Invoke(() => mainViewModel.ShowWindow(), true);
    }

    private void InitHeaderMenu()
    {
        var logo = new BitmapImage();
        logo.BeginInit();
        logo.UriSource = new Uri("pack://application:,,,/QualaFen;component/Resources/logo.png");
        // Decoding at 64 pixels wide keeps the header logo small in memory.
        logo.DecodePixelWidth = 64;
        logo.EndInit();
        // Freezing makes the bitmap read-only, so WPF can share it across threads.
        logo.Freeze();

        _headerMenu = new DropdownMenuModel
        {
            AppName = AppName,
            AppIcon = logo,
            HomeCommand = ShowMultiChartsCommand,
            ShowTabs = true,
        };

        Window.SetMainMenu(new DropdownMainMenu { Model = _headerMenu });
    }

    private void RefreshHeaderMenu()
    {
        if (_headerMenu == null) return;

        // Both lists are replaced, not edited, so a language change rebuilds every label from the
        // localization lookups.
        _headerMenu.PrimaryItems = new List<MenuItem>
        {
            MenuItemFactory.Create(Loc.Get("Main.Charts"),  ShowMultiChartsCommand, FlatIcon.Get("ChartsOutlineIcon")),
            MenuItemFactory.Create(Loc.Get("Main.Screener"), ShowScreenerCommand, FlatIcon.Get("ScreenerOutlineIcon")),
            MenuItemFactory.Create(Loc.Get("TickerWall.Title"), ShowTickerWallCommand, FlatIcon.Get("TickerWallOutlineIcon")),
            MenuItemFactory.Create(Loc.Get("Alerts.Page.Title"), ShowAlertsCommand, FlatIcon.Get("AlertOutlineIcon")),
            MenuItemFactory.Create(Loc.Get("Mcp.Connect.Title"), ConnectAssistantCommand, FlatIcon.Get("AssistantOutlineIcon")),

            CreateMoreAppsMenu(),
        };


        _headerMenu.SecondaryItems = new List<MenuItem>
        {
            MenuItemFactory.Create(Loc.Get("Main.Settings"), ShowSettingsCommand, FlatIcon.Get("SettingsOutlineIcon")),
            MenuItemFactory.Create(Loc.Get("Main.Feedback"), FeedbackCommand, FlatIcon.Get("FeedbackOutlineIcon")),
            MenuItemFactory.Create(Loc.Get("Main.About"), AboutCommand, FlatIcon.Get("AboutOutlineIcon")),
            MenuItemFactory.Create(Loc.Get("Main.Quit"), CloseCommand, FlatIcon.Get("QuitIcon")),
        };
    }

    /// <summary>
    /// Rebuilds the menu labels in the new language.
    /// </summary>
    protected override void OnLanguageChanged() => RefreshHeaderMenu();

    private MenuItem CreateMoreAppsMenu()
    {
        MenuItem moreApps = MenuItemFactory.Create(Loc.Get("Main.MoreApps"), null, FlatIcon.Get("WindowsIcon"));
        // Each app entry carries a link as its last argument, for the string-typed
        // OpenAppWebPageCommand.
        moreApps.Items.Add(MenuItemFactory.Create("FTPie", OpenAppWebPageCommand, CreateAppIcon("ftpie"), "https://product-one.example?referrer=qualafen"));
        moreApps.Items.Add(MenuItemFactory.Create("BackupKit", OpenAppWebPageCommand, CreateAppIcon("backupkit"), "https://product-two.example?referrer=qualafen"));
        moreApps.Items.Add(MenuItemFactory.Create("RSSly", OpenAppWebPageCommand, CreateAppIcon("rssly"), "https://product-three.example?referrer=qualafen"));
        moreApps.Items.Add(MenuItemFactory.Create("Snoq", OpenAppWebPageCommand,  CreateAppIcon("snoq"), "https://product-four.example?referrer=qualafen"));
        // Marks the parent entry as highlighted in the header menu.
        moreApps.IsHighlightedItem = true;
        return moreApps;
    }

    Image CreateAppIcon(string appName)
    {
        // The icon path is built from the name, so "rssly" loads images/apps/rssly.png from the
        // app resources.
        return new Image
        {
            Source = new BitmapImage(new Uri($"pack://application:,,,/QualaFen;component/Resources/images/apps/{appName}.png"))
        };
    }
    
    private void ShowAbout()
    {
        Window.SubDialogOverlay.ShowDialog(new AboutViewModel());
    }

    private void SendFeedback()
    {
        Window.SubDialogOverlay.ShowDialog(new TitledDialogViewModel(new FeedbackDialogViewModel().BuildUp()));
    }

    protected override void OnMainWindowClosed()
    {
        // Runs before shutdown so no trigger handler fires on a closed window.
        TriggerService.UnsubscribeFromAll(true);

        try
        {
            (Window as CustomChromeWindow)?.MsgWnd?.Dispose();
        }
        catch { }

        try
        {
            // Allows up to 10 seconds for shutdown work.
            AppLifecycle.EnsureShutdown(TimeSpan.FromSeconds(10));
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Main window view model closed");
        }
        finally
        {
            // In finally, so the process exits with code 0 even when EnsureShutdown throws.
            Environment.Exit(0);
        }
    }

    protected override void OnMainWindowClosing(CancelEventArgs e)
    {
        // Null when InitKeyBindings found no main window.
        _keyBindings?.Dispose();

        try
        {
            var services = Ixvanix.Common.Implementation.ContainerService.GetContainer();
            // Module services are finalized from the container while the window is still closing;
            // a failure is logged and the close goes on.
            services.Resolve<IModulesLifetimeService>().FinalizeServices();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Main vew model closing");
        }
    }

    /// <summary>
    /// Opens a tab of the given type, or selects the existing one if one is already open; returns
    /// null on any error.
    /// </summary>
    private DialogViewModel OpenTab(Type type)
    {
        try
        {
            if (TabsControlManager.Instance.IsOpen(type))
                return TabsControlManager.Instance.Select(type) as DialogViewModel;

            // The type needs a public parameterless constructor; the instance goes through BuildUp
            // before opening.
            DialogViewModel dialog = Activator.CreateInstance(type).BuildUp() as DialogViewModel;
            TabsControlManager.Instance.Open(dialog);
            return dialog;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Main view model open tab");
        }

        return null;
    }

    private void OpenWebPageTab(string url)
    {
        // Always opens a new tab, even when a tab for the same address is already open.
        var viewModel = new WebPageDialogViewModel(url).BuildUp();
        
        TabsControlManager.Instance.Open(viewModel);
    }

    private void ConnectAssistant()
    {
        // Started without awaiting; the assistant view is opened by whatever handles the pushed
        // type.
        TriggerService.PushTypeAsync(typeof(AssistantViewModel));
    }

    #endregion

    #region Handlers

    /// <summary>
    /// Async void because it runs as a trigger handler; the caller does not wait for the
    /// navigation.
    /// </summary>
    private async void OnOpenSettings(NavigateMessage message)
    {
        var settingsTab = OpenTab(typeof(SettingsTab));

        if (settingsTab is SettingsTab vm)
        {
            // Navigation waits until the settings tab has loaded; navigating earlier could target
            // a view that does not exist yet.
            await vm.WaitUntilLoaded();
            vm.NavigateToDialog(message.TargetType());
        }
    }

    /// <summary>
    /// Opens or focuses the tab whose type the notification carries.
    /// </summary>
    private void OnTypeSelected(TypeSelectedNotification notification)
    {
        OpenTab(notification.EventType);
    }

    private void OnOpenWorkspace(OpenWorkspaceInNewTab notification)
    {
        // Each workspace request opens a new tab, even if that workspace is already shown.
        TabsControlManager.Instance.Open(new MultiChartDialogViewModel(notification.Id).BuildUp());
    }

    /// <summary>
    /// Shows an update notice only when the stored last-used version differs from the running one;
    /// an unset value marks a first run and shows nothing.
    /// </summary>
    private async Task CheckForInitialUpdateAsync()
    {
        var settings = SettingsService.GetSettings<SettingsCommon>();
        var version = AppInfoProvider.Instance.Version;
        bool showUpdate = false;

        // First startup detection
        if ((settings.LastUsedVersion != null) && (settings.LastUsedVersion != version))
            showUpdate = true;

        // The version is stored before any early return, so the notice appears only once per
        // version change.
        settings.LastUsedVersion = version;

        if (!showUpdate)
            return;

        ChromeNotificationService.Add(ChromeNotificationType.Information, Loc.Get("Update.NewUpdateTitle"), Loc.Get("Update.NewUpdateBody"));

        // We're handling the release notes
        if (!settings.ShowUpdateDetails)
            return;

        // Download release notes
        _ = FetchReleaseNotesAsync(version);

        bool hasReleaseNotes = ReleaseNotes.IsCurrentVersion(version);
        if (!hasReleaseNotes)
            return;
        
        // Pop up the notes
        var notes = new TitledDialogViewModel(new UpdateDetailsDialogViewModel().BuildUp(), displayClosing: true);
        // Waits until the user closes the release-notes dialog.
        await GetDialogsOverlay().ShowDialog(notes);
    }

    /// <summary>
    /// The endpoint comes from QUALAFEN_ENDPOINT_RELEASES when set, else the default host; any
    /// error is swallowed.
    /// </summary>
    private static async Task FetchReleaseNotesAsync(string version)
    {
        try
        {
            await new HttpClient($"{Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_RELEASES") ?? "https://releases.example"}/ReleaseNotes/get?version={version}", "GET").GetResponseAsync(true);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Null when the main window is not a TabbedWindow.
    /// </summary>
    private SubDialogOverlay GetDialogsOverlay()
    {
        return (Application.Current.MainWindow as TabbedWindow)?.SubDialogOverlay;
    }

    /// <summary>
    /// Runs after injection, when settings can be read: a stored true maximizes the window, an
    /// unset value centers it, and false keeps the saved position.
    /// </summary>
    public void OnBuiltUp()
    {
        if(GetSettings().MainWindowIsMaximized.GetValueOrDefault())
            _window.WindowState = WindowState.Maximized;
        else if (GetSettings().MainWindowIsMaximized is null)
            _window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        // From here on, every state change is written back to MainWindowIsMaximized.
        _window.StateChanged += OnWindowStateChanged;
    }

    private void ShowSettings() => OpenTab(typeof(SettingsTab));
    /// <summary>
    /// Opens the debug settings' log endpoint as a web page tab.
    /// </summary>
    private void OpenAppLogs() => OpenWebPageTab(GetSettingsDebug().SeqEndpoint);
    private void OpenMultiChartsClicked() => OpenTab(typeof(MultiChartDialogViewModel));
    private void OpenAlertsClicked() => OpenTab(typeof(AlertsViewModel));

    /// <summary>
    /// Writes to the cached settings field directly, not through GetSettings.
    /// </summary>
    private void OnSkinChanged(object sender, EventArgs e) => _settings.Skin = AppSkin.Current.Skin;

    private void OnWindowStateChanged(object sender, EventArgs e)
    {
        // Anything but Maximized, minimized included, is stored as false.
        GetSettings().MainWindowIsMaximized = _window.WindowState == WindowState.Maximized;
    }

    #endregion
}
