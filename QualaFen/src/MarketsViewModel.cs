/*
 * Loads one exchange's markets into an observable list with a filtered collection view, then keeps
 * that list in step with market and ticker notifications. FilterExchangeAsync is the entry point.
 * It subscribes the handlers and, when given a different exchange, loads the markets and applies
 * stored favourites. It then builds Items and View through GuiUtils, rebuilds the quote-currency
 * list, starts coin-info loading and fetches tickers when the screener has entries. The handlers
 * work on Items and _exchange, which stay null until a first load has assigned them.
 * FindMarketAsync builds a standalone market view model that is not added to Items.
 */
using System;

using System.Collections.Generic;

using System.Collections.ObjectModel;

using System.ComponentModel;

using System.Linq;

using System.Threading.Tasks;

using System.Windows.Data;

using Ixvanix.App.ViewModels.Exchanges;

using Ixvanix.App.ViewModels.Markets;

using Ixvanix.Common;

using Ixvanix.Common.Helpers;

using Ixvanix.Models.Models.Exchanges;

using Ixvanix.Requests.Notifications.Markets;

using Ixvanix.Requests.Requests;

using Microsoft.Extensions.Logging;

using EvtaRia.Misc;

using NuGet;

internal sealed class MarketsViewModel : TriggerViewModelBase, IMarketCatalog, IDisposable
{

    private readonly IMarketRequestsService _marketService;

    private readonly IExchangeRequestsService _exchangeService;

    private readonly IScreenerRequestService _screenerService;

    private readonly ITickerRequestService _tickerService;

    private readonly ICoinInfoRequestsService _coinInfoService;

    private readonly IMarketProvider _marketProvider;

    private readonly ITriggerService _triggerService;

    #region Fields

    /// <summary>
    /// A null predicate makes Filter accept every item.
    /// </summary>
    private Func<object, bool> _filterPredicate = null;

    private readonly object _lock = new object();

    /// <summary>
    /// Serialises the clear-and-refill of MarketTypes in UpdateMarketTypes.
    /// </summary>
    readonly object _marketTypeslock = new object();

    /// <summary>
    /// Quote currencies are listed first in this order, and any others follow by descending market
    /// count.
    /// </summary>
    private readonly List<string> _popularMarketTypes = new List<string>() { "USDT", "USDC", "FDUSD", "BTC", "ETH", "BNB" };

    #endregion

    #region Properties

    private ExchangeViewModel _exchange;

    private ICollectionView _view;
    /// <summary>
    /// Replaced on each exchange change; the setter raises no change notification.
    /// </summary>
    public ICollectionView View
    {
        get => _view;
        private set { _view = value; }
    }

    private ObservableCollection<string> _marketTypes = new ObservableCollection<string>();
    public ObservableCollection<string> MarketTypes
    {
        get => _marketTypes;
        private set { _marketTypes = value; }
    }

    private ObservableCollection<MarketViewModel> _items;
    public ObservableCollection<MarketViewModel> Items
    {
        get => _items;
        private set { _items = value; }
    }
    #endregion

    #region Constructors

    public MarketsViewModel(
        IMarketRequestsService marketService,
        IExchangeRequestsService exchangeService,
        IScreenerRequestService screenerService,
        ITickerRequestService tickerService,
        ICoinInfoRequestsService coinInfoService,
        ITriggerService triggerService,
        IMarketProvider marketProvider,
        ILogger<MarketsViewModel> logger)
        : base(triggerService, logger)
    {
        _marketService = marketService;
        _exchangeService = exchangeService;
        _screenerService = screenerService;
        _tickerService = tickerService;
        _coinInfoService = coinInfoService;
        _marketProvider = marketProvider;
        _triggerService = triggerService;
    }
    #endregion
    #region Public methods
    /// <summary>
    /// Builds a fresh exchange and market view model from the services. Coin info is looked up by
    /// base symbol, and the ticker is requested with the exchange id, then the quote symbol, then
    /// the base symbol.
    /// </summary>
    public async Task<MarketViewModel> FindMarketAsync(
       string exchangeId,
       string marketId)
    {
        ExchangeBase exchangeModel = await _exchangeService.Get(exchangeId);
        var marketModel = await _marketService.GetMarket(marketId, exchangeId);
        var exchangeViewModel = new ExchangeViewModel(exchangeModel);
        var marketViewModel = new MarketViewModel(marketModel, exchangeViewModel);

        marketViewModel.CoinInfo = await _coinInfoService.GetBasicAssetInfo(marketModel.BaseSymbol);
        marketViewModel.UpdateTicker(
            await _tickerService.Get(exchangeId, marketModel.QuoteSymbol, marketModel.BaseSymbol));

        return marketViewModel;
    }

    public async Task FilterExchangeAsync(
        ExchangeViewModel exchange,
        Func<object, bool> filterPredicate = null)
    {
        // These subscriptions run on every call, including calls for the exchange that is already
        // loaded.
        await _triggerService.Subscribe<Ixvanix.Requests.Notifications.Markets.TickersUpdated>(this, OnTickersUpdated);

        await _triggerService.Subscribe<Ixvanix.Requests.Notifications.Markets.MarketsRemoved>(this, OnMarketsRemoved);
        await _triggerService.Subscribe<Ixvanix.Requests.Notifications.Markets.MarketInfoUpdated>(this, OnMarketInfoUpdated);
        await _triggerService.Subscribe<Ixvanix.Requests.Notifications.Markets.MarketRemoved>(this, OnMarketRemoved);

        await _triggerService.Subscribe<Ixvanix.Requests.Notifications.Markets.MarketAdded>(this, OnMarketAdded);

        // Reference comparison: passing the same instance does nothing more, so a new
        // filterPredicate given with it is not stored.
        if (_exchange != exchange)
        {
            try
            {
                _filterPredicate = filterPredicate;
                // Both fields are set before loading, so if Load throws, the same exchange
                // instance still counts as current on the next call and loading is skipped.
                _exchange = exchange;
                var items = await Load(_exchange);
                await this.UpdateIsFavorites(items);
                GuiUtils.Invoke(() =>
                {
                    Items = new ObservableCollection<MarketViewModel>(items);
                    View = new CollectionView(Items);
                    // Hooks the view to Filter, which consults whatever predicate is stored at
                    // evaluation time.
                    View.Filter = Filter;
                }, true);

                // Runs after Items is assigned, because it groups the new collection.
                UpdateMarketTypes();
                // Not awaited: CoinInfo values arrive when the bulk request completes, and its
                // exceptions are not observed here.
                _ = LoadCoinInfos(items);

                if (await _screenerService.HasItems(_exchange.Id))
                {
                    await UpdateTickers(_exchange.Id);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }
    }

    private bool Filter(
        object item)
    {
        return _filterPredicate?.Invoke(item) ?? true;
    }

    /// <summary>
    /// Makes one bulk request, then does a linear search per market by base symbol. A market with
    /// no match gets null, overwriting any earlier CoinInfo.
    /// </summary>
    private async System.Threading.Tasks.Task LoadCoinInfos(List<MarketViewModel> items)
    {
        var res = await _coinInfoService.GetAllAssetsBasicInfo();

        foreach (var marketViewModel in items)
        {
            var assetInfo = res.FirstOrDefault(x => x.Symbol == marketViewModel.Model.BaseSymbol);

            marketViewModel.CoinInfo = assetInfo;
        }
    }

    private async void OnMarketAdded(MarketAdded e)
    {
        try
        {
            // Markets of other exchanges are ignored. Before any exchange is loaded, _exchange is
            // null, and the resulting exception is caught and logged below.
            if (e.Market.ExchangeId == _exchange.Id)
            {
                var marketViewModel = new MarketViewModel(e.Market, _exchange);

                marketViewModel.CoinInfo = await _coinInfoService.GetBasicAssetInfo(e.Market.BaseSymbol);

                Items.Add(marketViewModel);

                // The type list is rebuilt only for a new quote symbol, so the counts that order
                // existing types are not refreshed for additions.
                if (!MarketTypes.Contains(e.Market.QuoteSymbol))
                {
                    UpdateMarketTypes();
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Markets vms market added");
        }
    }

    private void OnMarketInfoUpdated(
      Ixvanix.Requests.Notifications.Markets.MarketInfoUpdated e)
    {
        try
        {
            // Matches on Id alone, and only the first match gets the new model.
            var marketViewModel = Items
                    .FirstOrDefault(x => x.Id == e.Market.Id);

            marketViewModel?.Update(e.Market);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Markets vms market info updated");
        }
    }
    #endregion

    #region Private

    private async Task<List<MarketViewModel>> Load(ExchangeViewModel exchange)
    {
        var res = await _marketService.GetMarkets(exchange.Model.Id);

        var markets = res
            .Select(x => ContainerExtensions.BuildUp(new MarketViewModel(x, exchange), false)).ToList();

        return markets;
    }

    private async Task UpdateIsFavorites(List<MarketViewModel> items)
    {
        // Markets with no stored record keep their current IsFavorite value.
        var favs = await _marketProvider.GetMarketsAsync();

        foreach (var item in items)
        {
            var fav = favs
                .FirstOrDefault(
                    x => x.MarketId == item.Id);

            if (fav != null)
            {
                item.IsFavorite = fav.IsFavorite;
            }
        }
    }

    public async System.Threading.Tasks.Task ToggleFavoriteAsync(
       MarketViewModel market)
    {
        // Flipped locally first, then the new value is persisted under the market Id.
        market.IsFavorite = !market.IsFavorite;

        await _marketProvider.SetFavoriteAsync(market.Id, market.IsFavorite);
    }

    private async Task UpdateTickers(string exchangeId)
    {
        try
        {
            // Nothing to match before the first load or when the exchange has no markets.
            if (Items == null || !Items.Any()) return;

            var tickers = await _tickerService.GetAll(exchangeId);
            var refreshRequired = false;

            // Iterates a copy of Items, matching each market to a ticker by exchange id and
            // symbol.
            foreach (var item in Items.ToList())
            {
                var ticker = tickers.FirstOrDefault(
                    x => x.ExchangeId == item.ExchangeId && x.Symbol == item.Model.Symbol);

                if (ticker != null)
                {
                    // The view is refreshed only if some matched market had no volume before. For
                    // example, on the first ticker load Volume is null, so filters re-evaluate;
                    // later updates to markets that already have volumes skip the refresh.
                    refreshRequired = refreshRequired || !item.Ticker.Volume.HasValue;
                    item.UpdateTicker(ticker);
                }
            }

            if (refreshRequired)
            {
                GuiUtils.Invoke(View.Refresh, true);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Markets vms load tickers");
        }
    }

    private void OnTickersUpdated(
       Ixvanix.Requests.Notifications.Markets.TickersUpdated e)
    {
        // Fire-and-forget; UpdateTickers logs its own failures.
        _ = UpdateTickers(e.ExchangeId);
    }

    private void OnMarketsRemoved(
        Ixvanix.Requests.Notifications.Markets.MarketsRemoved e)
    {
        try
        {
            // Removes every market of the event's exchange, whichever exchange is currently
            // loaded.
            Items.RemoveAll(x => x.ExchangeId == e.ExchangeId);
            UpdateMarketTypes();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Exchange vms markets removed");
        }
    }

    private void OnMarketRemoved(
       Ixvanix.Requests.Notifications.Markets.MarketRemoved e)
    {
        try
        {
            // Only removals for the loaded exchange apply.
            if (e.Market.ExchangeId != _exchange.Id)
            {
                return;
            }

            var item = Items.FirstOrDefault(x => x.Id == e.Market.Id);
            if (item != null)
            {
                Items.Remove(item);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Exchange vms removed");
        }
    }

    private void UpdateMarketTypes()
    {
        // Keeps all items, then counts markets per quote symbol.
        var dict = Items.Where(x => 1 == 1)
            .GroupBy(x => x.Model.QuoteSymbol)
            .ToDictionary(
                x => x.Key,
                x => x.Count());

        // Known popular symbols sort by their index, and others get int.MaxValue and then sort by
        // count. For example, USDT(300), EUR(10), TRY(40) and BTC(200) give USDT, BTC, TRY, EUR.
        var marketTypes = dict.Keys
            .OrderBy(x => _popularMarketTypes.IndexOf(x) < 0 ? int.MaxValue : _popularMarketTypes.IndexOf(x))
            .ThenByDescending(x => dict[x])
            .ToList();

        // Drops a quote symbol literally named "Favorite" if one occurs.
        marketTypes.Remove("Favorite");

        lock (_marketTypeslock)
        {
            MarketTypes.Clear();

            foreach (var marketType in marketTypes)
            {
                MarketTypes.Add(marketType);

            }
        }
    }
    #endregion
}
