/*
 * Drives a dialog that shows a trading chart for one market, with commands to create an alert and
 * to open exchange or coin pages. The service properties are never set inside this class, so they
 * must be assigned before OnLoaded or OnClosing runs. OnLoaded creates the chart handler and
 * subscribes to ticker updates. It then takes the browser container and the exchange-selection
 * button from the chart-only view and wires up an exchange selection whose chosen market goes
 * through SetMarket. Once the browser is initialized, it is passed to the chart handler. OnClosing
 * disposes the browser and the handler and removes the subscriptions.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Ixvanix.App.ViewModels.ChartHandlers;
using Ixvanix.App.ViewModels.Markets;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Requests.Requests;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

internal sealed class TradingViewDialogViewModel : DialogViewModel
{
    private KLineTradingChartHandler _chartHandler;
    private BrowserContainer? _browserContainer;
    private ExchangeSelectionViewModel? _exchangeSelection;

    private ExchangeSelectionToggleButton? _exchangeSelectionButton;

    private readonly string _dialogId;

    private SettingsCharts? _settings;
    private TradingViewMode _viewMode;


    private ILogger<TradingViewDialogViewModel> _logger;
    private ICoinInfoRequestsService _coinInfoService;
    private IExchangeRequestsService _exchangeRequests;
    private ITriggerService _triggerService;
    private ITickerRequestService _tickerRequestService;
    private ISettingService _settingService;

    internal TradingViewDialogViewModel(MarketViewModel market, MultiChartItem? multiChartItem)
    {
        Market = market;
        MultiChartItem = multiChartItem;
        // Each instance gets a new GUID string, so every open dialog has a distinct DialogId.
        _dialogId = Guid.NewGuid().ToString();
    }

    public string DialogId => _dialogId;

    public TradingViewMode ViewMode
    {
        get => _viewMode;

        set => _viewMode = value;
    }

    public ILogger<TradingViewDialogViewModel> Logger
    {
        get => _logger;
        set => _logger = value;
    }

    public ICoinInfoRequestsService CoinInfoService
    {
        get => _coinInfoService;
        set => _coinInfoService = value;
    }

    public IExchangeRequestsService ExchangeRequests
    {
        get => _exchangeRequests;
        set => _exchangeRequests = value;
    }

    public ITriggerService TriggerService
    {
        get => _triggerService;
        set => _triggerService = value;
    }

    public ITickerRequestService TickerRequestService
    {
        get => _tickerRequestService;
        set => _tickerRequestService = value;
    }

    public ISettingService SettingService
    {
        get => _settingService;
        set => _settingService = value;
    }

    /// <summary>
    /// Each read of these properties creates a new RelayCommand, so a binding gets a fresh command
    /// object every time it reads one.
    /// </summary>
    public ICommand CreateAlertCommand => new RelayCommand(CreateAlert);
    public ICommand OpenOnCoinMarketCapCommand => new RelayCommand(OpenOnCoinMarketCap);
    public ICommand OpenOnCoinGeckoCommand => new RelayCommand(OpenOnCoinGecko);
    public ICommand OpenExchangePageCommand => new RelayCommand(OpenExchangePage);


    /// <summary>
    /// The settings are loaded from SettingService on first access and then cached in _settings for
    /// later reads.
    /// </summary>
    public SettingsCharts Settings => _settings ??= SettingService.GetSettings<SettingsCharts>();

    public MarketViewModel Market { get; private set; }

    public MultiChartItem? MultiChartItem { get; private set; }

    /// <summary>
    /// A new CachedImage is built on each read; its URL is null when Market or its coin info is
    /// null.
    /// </summary>
    public override object Icon => PickCachedImage();

    public override Type DialogControl => SelectedDialogControl();


    /// <summary>
    /// Returns the trading view control
    /// </summary>
    private Type SelectedDialogControl()
    {
        return typeof(TradingChartOnlyTabView);
    }

    /// <summary>
    /// A market named X on an exchange named Y gives the title "X : Y".
    /// </summary>
    public override string Title => Market.Name + " : " + Market.ExchangeName;

    /// <summary>
    /// Dispose resources when the dialog is closed
    /// </summary>
    protected override Task OnClosing(CancelEventArgs e)
    {
        try
        {
            // The null checks cover a close that happens before OnLoaded has set these fields; any
            // error here is logged and does not stop the close.
            _browserContainer?.Dispose();
            _chartHandler?.Dispose();

            // Removes every subscription registered with this instance as owner, including the
            // ticker subscription made in OnLoaded.
            TriggerService.UnsubscribeFromAll(this);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex , "Trading view model close");
        }

        // e.Cancel is never set, so the dialog always closes.
        return Task.CompletedTask;
    }

    private CachedImage PickCachedImage()
    {
        return new CachedImage
        {
            ImageUrl = Market?.CoinInfo?.SmallImageUrl
        };
    }

    protected override async Task OnLoaded()
    {
        // Init runs first so that the chart handler already exists when SetMarket and the browser
        // hookup below pass it the market.
        Init();

        try
        {
            //subscribe to ticker updates
            TriggerService.Subscribe<TickersUpdated>(this, ExchangeBookTickersUpdated);

            // The browser container and the selection button are read from the control only in
            // chart-only mode; the steps below use both of them.
            if (ViewMode == TradingViewMode.ChartOnly)
            {
                var tradingView = (TradingChartOnlyTabView)Control;
                _browserContainer = tradingView.ToolbarPanel;
                _exchangeSelectionButton = tradingView.ChartPanel;
            }

            //set market info
            SetMarket(Market);

            //create the exchange selection for the market and link it with the selection button
            _exchangeSelection = Ixvanix.Common.Helpers.ContainerExtensions.BuildUp(new ExchangeSelectionViewModel(Market));
            // Choosing a market is made required; a chosen market goes to ChangeMarket, and a
            // cancel only closes the popup.
            _exchangeSelection.MarketSelection = RequirementLevel.Required;
            _exchangeSelection.AddMarketSelectedHandler(ChangeMarket);
            _exchangeSelection.AddCancelHandler(ExchangeSelectionCancelled);
            // Setting the selection view model as the button's DataContext is what lets the
            // button's popup show the exchange selection.
            _exchangeSelectionButton.DataContext = _exchangeSelection;

            // The browser and market are handed to the chart handler only when initialization
            // reports true; Market is read after the wait, so a market picked in the meantime is
            // the one sent.
            if (await _browserContainer.GetInitializationTask())
            {
                _chartHandler.SetBrowser(_browserContainer?.GetBrowser());
                _chartHandler?.SetMarket(Market);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Trading view model loaded");
        }
    }

    /// <summary>
    /// When updating ticker data for the selected market
    /// </summary>
    private async void ExchangeBookTickersUpdated(TickersUpdated e)
    {
        // Updates for other exchanges are ignored; the event only names the exchange, so this
        // market's ticker is fetched again by its quote and base currency.
        if (Market.ExchangeId != e.ExchangeId)
            return;

        try
        {
            var ticker = await TickerRequestService.Get(Market.ExchangeId,
                Market.QuoteCurrency, Market.BaseCurrency);

            Market.UpdateTicker(ticker);
        }
        catch (Exception ex)
        {
            // Because this handler is async void, it has to catch its own errors; a failed fetch
            // is only logged as a warning, and the previous ticker stays.
            Logger.LogWarning(ex, "Update ticker in trading view model");
        }
    }

    /// <summary>
    /// Creates the chart handler
    /// </summary>
    private void Init()
    {
        try
        {
            //Initialize the k-line chart handler
            _chartHandler = ContainerExtensions.BuildUp(new KLineTradingChartHandler(this));
            // A failure to build or initialize the handler is only logged; SetMarket checks
            // _chartHandler for null before using it.
            _chartHandler.Init();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex , "Trading view model init");
        }
    }

    /// <summary>
    /// Changes the selected market and closes the exchange selection
    /// </summary>
    private void ChangeMarket(MarketViewModel market)
    {
        // Drops the multi-chart item the dialog was opened with, because the dialog now shows a
        // market the user picked.
        MultiChartItem = null;
        SetMarket(market);
        _exchangeSelectionButton.ClosePopup();
    }

    private async void OpenExchangePage()
    {
        try
        {
            // The exchange info supplies a market URL template, which MarketSymbolFormatter fills
            // in from the market model before the page opens in the current tab's overlay.
            var info = await ExchangeRequests.GetInfo(Market.ExchangeId);
            Control.GetCurrentTabOverlay().Overlay.ShowStaticDialog(new WebPageDialog(
                MarketSymbolFormatter.ApplyTemplate(Market.Model, info.MarketUrlTemplate)), true);
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Trading view model open exchange url");
        }
    }

    private void OpenOnCoinGecko()
    {
        // CoinInfo is read without a null check, so it must be set for this command to work.
        var url = Market.CoinInfo.CoinGeckoUrl;
        var overlay = Control.GetCurrentTabOverlay();

        // The dialog task is discarded so that the command returns at once without waiting for the
        // page to close.
        _ = overlay.Overlay.ShowStaticDialog(new WebPageDialog(url), true);
    }

    /// <summary>
    /// Opens the coin market cap url in the browser
    /// </summary>
    private void OpenOnCoinMarketCap()
    {
        var url = Market.CoinInfo.CoinMarketCapUrl;
        var overlay = Control.GetCurrentTabOverlay();

        _ = overlay.Overlay.ShowStaticDialog(new WebPageDialog(url), true);
    }

    /// <summary>
    /// Opens the dialog to create a new alert
    /// </summary>
    private async void CreateAlert()
    {
        try
        {
            // The alert view model gets its dependencies from the container, is wrapped in a
            // titled dialog, and the dialog is awaited on the current tab's overlay.
            var payload = ContainerExtensions.BuildUp(new CreateAlertDialogViewModel(Market));

            var overlay = Control.GetCurrentTabOverlay();

            await overlay.Overlay.ShowDialog(
                new TitledDialogViewModel(payload), false);
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Trading view model create alert");
        }
    }

    /// <summary>
    /// Sets the market shown in the chart
    /// </summary>
    private void SetMarket(MarketViewModel market)
    {
        try
        {
            Market = market;
            // Icon and Title are computed from Market, so they are raised as well so that bound
            // views refresh all three.
            RaisePropertyChanged(() => Market);
            RaisePropertyChanged(() => Icon);
            RaisePropertyChanged(() => Title);

            _chartHandler?.SetMarket(market);
        }
        catch (Exception e)
        {
            Logger.LogError(e , "Trading view model set market");
        }
    }

    /// <summary>
    /// When the exchange selection is cancelled
    /// </summary>
    private void ExchangeSelectionCancelled()
    {
        // Cancelling only closes the popup; the current market stays the same.
        _exchangeSelectionButton.ClosePopup();
    }
}
