/*
 * Hosts one market's trading chart as a tab by placing an inner TradingViewDialogViewModel in the
 * tab's root grid. Loading and every view-mode change go through ShowMarket, which closes the
 * previous inner dialog, builds a new one with the current ViewMode, and relays its Title and Icon
 * changes to the tab. Choosing one of the three menu modes updates the mode, the menu checks and
 * the chart settings object, then rebuilds the inner dialog. Logger and SettingService are set as
 * properties and must be assigned before loading or a mode change uses them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using Ixvanix.Common.Helpers;
using Microsoft.Extensions.Logging;
using Ixvanix.Models.Models;
using EvtaRia.Controls;
using EvtaRia.ViewModels;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Settings;
using MenuItem = EvtaRia.Misc.MenuItem;
using Ixvanix.App.ViewModels.Markets;
using EvtaRia.Controls.TabsControl;
using EvtaRia.Misc;
using QualaFen.Views;

internal sealed partial class TradingPageViewModel : DialogViewModel<TradingTabView>, IReopenableTab
{
    private readonly MultiChartItem multiChartItem;
    private readonly MarketViewModel market;
    private TradingViewDialogViewModel tradingDialog;
    private readonly bool isStandalone;
    private List<MenuItem> menuItems;
    private ILogger<TradingPageViewModel> logger;
    private ISettingService settingService;
    private TradingViewMode viewMode;

    public TradingPageViewModel(MarketViewModel market, MultiChartItem multiChartItem = null)
    {
        this.multiChartItem = multiChartItem;
        this.market = market;
        ViewMode = TradingViewMode.ChartOnly;
        isStandalone = true;
    }

    public MultiChartItem MultiChartItem
    {
        get { return multiChartItem; }
    }

    public override string Title
    {
        // Null until ShowMarket has created the inner dialog; Icon behaves the same way.
        get { return tradingDialog?.Title; }
    }

    public override object Icon
    {
        get { return tradingDialog?.Icon; }
    }

    public ClosedTab DescribeForReopen()
    {
        var context = new ReopenContext();
        context.marketViewModel = market;
        context.multiChartItem = MultiChartItem;
        // Null if the dialog, its market or the coin info is missing at this moment.
        context.smallImageUrl = tradingDialog?.Market?.CoinInfo?.SmallImageUrl;
        // With no market there is nothing to reopen; otherwise the key joins the exchange and
        // market ids, so exchange 3 and market 42 give "market:3:42".
        return context.marketViewModel == null
            ? null
            : new ClosedTab(Title, context.Icon, context.Reopen,
                $"market:{context.marketViewModel.ExchangeId}:{context.marketViewModel.Id}");
    }

    public ILogger<TradingPageViewModel> Logger
    {
        get { return logger; }
        set { logger = value; }
    }

    public ISettingService SettingService
    {
        get { return settingService; }
        set { settingService = value; }
    }

    public TradingViewMode ViewMode
    {
        get { return viewMode; }
        private set { viewMode = value; }
    }

    public string ViewModeDescription
    {
        get { return ViewMode.ToString(); }
    }

    protected override Task OnLoaded()
    {
        try
        {
            if (!isStandalone)
            {
                ViewMode = TradingViewMode.ChartOnly;
            }

            ShowMarket(market);

            UpdateMenuChecks();
        }
        catch (Exception e)
        {
            // Failures are logged at debug level and swallowed, so the tab stays open even if no
            // chart was built.
            Logger.LogDebug(e, "TradingPage load");
        }

        return Task.CompletedTask;
    }

    public List<MenuItem> MenuItems
    {
        get
        {
            // Built once on first access and cached; each item carries its TradingViewMode as
            // CommandParameter, which IsCurrentMode reads back.
            if (menuItems != null)
            {
                return menuItems;
            }

            menuItems = new List<MenuItem>
            {
                MenuItemFactory.Create(Loc.Get("Trading.Fullscreen"), ChangeViewModeCommand, null, TradingViewMode.FullScreen),
                MenuItemFactory.Create(Loc.Get("Trading.Classic"), ChangeViewModeCommand, null, TradingViewMode.Classic),
                MenuItemFactory.Create(Loc.Get("Trading.ChartOnly"), ChangeViewModeCommand, null, TradingViewMode.ChartOnly)
            };

            return menuItems;
        }
    }

    public ICommand ChangeViewModeCommand
    {
        // Each get creates a new command; the menu items keep the one they were given when the
        // list was built.
        get { return new DelegateCommand<TradingViewMode>(ChangeViewMode, null); }
    }

    private void ChangeViewMode(TradingViewMode mode)
    {
        try
        {
            if (mode == ViewMode)
            {
                return;
            }

            // ViewMode is set before ShowMarket because the new inner dialog copies it when it is
            // created.
            ViewMode = mode;
            RaisePropertyChanged(() => ViewModeDescription);
            tradingDialog.ViewMode = mode;
            UpdateMenuChecks();

            var settings = SettingService.GetSettings<SettingsCharts>();
            settings.TradingViewMode = mode;

            tradingDialog.CloseDialog(true);

            // Rebuilds with the inner dialog's own market, not the market passed to the
            // constructor.
            ShowMarket(tradingDialog.Market);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "TradingPage change view");
        }
    }

    private void ShowMarket(MarketViewModel marketViewModel)
    {
        // Only one inner dialog is live at a time, so the previous one is closed first.
        tradingDialog?.CloseDialog(true);

        tradingDialog = new TradingViewDialogViewModel(marketViewModel, MultiChartItem) {ViewMode = ViewMode}.BuildUp(false);
        tradingDialog.PropertyChanged += OnTradingDialogPropertyChanged;

        Dialog.RootGrid.Children.Clear();
        var overlay = new SubDialogOverlay {IsAnimationEnabled = false};
        Dialog.RootGrid.Children.Add(overlay);
        overlay.ShowStaticDialog(tradingDialog, true);
        RaisePropertyChanged(() => Title);
        RaisePropertyChanged(() => Icon);
    }

    protected override Task OnClosing(CancelEventArgs e)
    {
        tradingDialog.CloseDialog(true);
        return Task.CompletedTask;

    }

    private void UpdateMenuChecks()
    {
        foreach (var item in MenuItems)
        {
            item.IsChecked = false;
        }

        // Unchecks every item, then checks the one matching ViewMode; First throws if none of the
        // three items matches.
        MenuItems.First(IsCurrentMode).IsChecked = true;
    }

    private void OnTradingDialogPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Only title and icon changes are forwarded, and they also refresh the application window
        // title.
        if (args.PropertyName == "Title" || args.PropertyName == "Icon")
        {
            RaisePropertyChanged(() => Title);
            RaisePropertyChanged(() => Icon);
            Application.Current.UpdateWindowTitle();
        }
    }

    private bool IsCurrentMode(MenuItem item)
    {
        // Unboxes the command parameter, which holds a TradingViewMode for every item built in
        // MenuItems.
        return (TradingViewMode) item.CommandParameter == ViewMode;
    }

    private sealed partial class ReopenContext
    {
        public string smallImageUrl;
        public MarketViewModel marketViewModel;
        public MultiChartItem multiChartItem;
    }
}
