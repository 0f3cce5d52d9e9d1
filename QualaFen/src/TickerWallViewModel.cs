/*
 * Shows a wall of tiles for the highest-volume USDT spot coins of one exchange and keeps their
 * prices live from an all-market WebSocket ticker stream. OnLoaded subscribes to notifications,
 * builds a ten-minute refresh timer and calls StartAsync. StartAsync picks an exchange, waits for
 * its markets, ranks its tickers and registers for the stream. Ranking passes go through
 * LoadAsync, whose semaphore runs them one at a time; each pass rebuilds _coins under _dataLock
 * and hands the ordered coins to ShowCoins on the UI thread. Stream messages only change prices of
 * coins already shown, while reranking comes from Count changes, the re-rank command, the timer
 * and TickersUpdated events. Closing sets _closed, stops the timer, unsubscribes and unregisters
 * the stream.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ixvanix.Common.Helpers;
using System;
using Ixvanix.Common.Localization;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Settings;
using Ixvanix.Models.Utils;
using Ixvanix.Requests.Notifications.Exchanges;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Requests.Notifications.WebSocket;
using Ixvanix.Common;
using Ixvanix.Requests.Requests;
using EvtaRia.Controls;
using EvtaRia.Controls.TabsControl;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using QualaFen.Views;

internal sealed partial class TickerWallViewModel : DialogViewModel<TickerWallView>, IReopenableTab
{
    public override string Title => Loc.Get("TickerWall.Title");
    public override object Icon => FlatIcon.Get("TickerWallIcon");

    /// <summary>
    /// The reopen action is OpenOrFocus, so reopening selects an existing wall tab instead of
    /// adding a second one.
    /// </summary>
    public ClosedTab DescribeForReopen() => new ClosedTab(Title, () => null, OpenOrFocus, "tickerwall");
    public static void OpenOrFocus()
    {
        if (TabsControlManager.Instance.IsOpen(typeof(TickerWallViewModel)))
            TabsControlManager.Instance.Select(typeof(TickerWallViewModel));
        else
            TabsControlManager.Instance.Open(new TickerWallViewModel().BuildUp());
    }

    public ILogger<TickerWallViewModel> Logger { get; set; }
    public IExchangeRequestsService ExchangeRequestsService { get; set; }
    public IMarketRequestsService MarketRequestsService { get; set; }
    public ITickerRequestService TickerRequestService { get; set; }
    public IMarketCatalog MarketsViewModelService { get; set; }
    public ISettingService SettingService { get; set; }
    public ITriggerService TriggerService { get; set; }
    public IApiProvider ApiProvider { get; set; }

    /// <summary>
    /// Loaded on first access and then cached; Count and SizeByVolume read and write this same
    /// object.
    /// </summary>
    private SettingsTickerWall Settings => _settings ?? (_settings = SettingService.GetSettings<SettingsTickerWall>());
    private SettingsTickerWall _settings;

    /// <summary>
    /// Created in OnLoaded and started by StartAsync; each tick reloads while keeping the current
    /// selection.
    /// </summary>
    private DispatcherTimer _timer;
    private static readonly TimeSpan RefreshPeriod = TimeSpan.FromMinutes(10);

    /// <summary>
    /// Null means no data source; loads, stream updates and exchange events all compare against it.
    /// </summary>
    private string _exchangeId;
    /// <summary>
    /// Guards against registering the stream twice; StopAsync clears it before unregistering.
    /// </summary>
    private bool _streamStarted;
    private bool _closed;
    /// <summary>
    /// Set to 2 by each StartAsync; each TickersUpdated event while live spends one on a reload
    /// that is skipped if the ranking is unchanged.
    /// </summary>
    private int _retriesLeft;
    /// <summary>
    /// Guards _coins, the coin entries and the diagnostic counters, which the WebSocket thread and
    /// the load path both touch.
    /// </summary>
    private readonly object _dataLock = new object();
    private readonly SemaphoreSlim _gate = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Keyed by the uppercased ticker symbol, which also matched a market id in _markets when the
    /// coin was ranked.
    /// </summary>
    private Dictionary<string, CoinEntry> _coins = new Dictionary<string, CoinEntry>();
    private Dictionary<string, Market> _markets = new Dictionary<string, Market>();

    private TickerWallState _state;
    public TickerWallState State
    {
        get => _state;
        private set
        {
            // The derived flags depend only on State, so they are raised together and only on a
            // real change.
            if (_state == value) return;
            _state = value;
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(IsLoading));
            RaisePropertyChanged(nameof(IsLive));
            RaisePropertyChanged(nameof(IsNoExchange));
        }
    }

    public bool IsLoading => State == TickerWallState.Loading;
    public bool IsLive => State == TickerWallState.Live;
    public bool IsNoExchange => State == TickerWallState.NoExchange;

    private string _exchangeTitle;
    public string ExchangeTitle
    {
        get => _exchangeTitle;
        private set { _exchangeTitle = value; RaisePropertyChanged(); }
    }

    public int Count
    {
        get => Settings.Count;
        set
        {
            // Values not listed in CoinCounts are ignored. A change reranks from scratch
            // (resetSelection true), so the coins already shown get no preference.
            if (!SettingsTickerWall.CoinCounts.Contains(value) || value == Settings.Count) return;
            Settings.Count = value;
            RaisePropertyChanged();
            _ = LoadAsync(true, false);
        }
    }

    public bool SizeByVolume
    {
        get => Settings.SizeByVolume;
        set
        {
            if (value == Settings.SizeByVolume) return;
            Settings.SizeByVolume = value;
            RaisePropertyChanged();
            // Only re-lays out the existing coins in their current rank order; nothing is fetched,
            // and existing tiles are reused.
            ShowCoins(_coins.Values.OrderBy(c => c.Position()).ToList());
        }
    }

    private bool _isFullscreen;
    public bool IsFullscreen
    {
        get => _isFullscreen;
        set
        {
            if (_isFullscreen == value) return;
            _isFullscreen = value;
            RaisePropertyChanged();
        }
    }

    public ICommand ToggleFullscreenCommand => new DelegateCommand(() => Dialog?.ToggleFullscreen());
    public ICommand ExitFullscreenCommand => new DelegateCommand(() => Dialog?.ExitFullscreen());

    // Tiles wire their chart button to this command; the symbol travels as the command argument.
    public ICommand OpenChartCommand => new DelegateCommand<string>(symbol => _ = OpenChartAsync(symbol));

    private async Task OpenChartAsync(string symbol)
    {
        try
        {
            var exchangeId = _exchangeId;
            CoinEntry coin;
            // A null symbol is mapped to an empty string because Dictionary.TryGetValue throws on
            // a null key. The exchange id is copied first so a restart during the await cannot
            // change it mid-call.
            lock (_dataLock) _coins.TryGetValue(symbol ?? string.Empty, out coin);
            if (coin == null || exchangeId == null) return;

            Dialog?.ExitFullscreen();

            var market = await MarketsViewModelService.FindMarketAsync(exchangeId, coin.Market.Id);
            TabsControlManager.Instance.Open(new TradingPageViewModel(market, null).BuildUp());
        }
        catch (Exception e)
        {
            // The command discards the task, so failures are logged here instead of being lost.
            Logger.LogError(e, "Ticker wall open chart");
        }
    }

    public ICommand AddExchangeCommand => new DelegateCommand(AddFirstExchange);

    // "Re-rank" — reload and re-rank the coins, keeping the current selection.
    public ICommand ReRankCommand => new DelegateCommand(() => _ = LoadAsync(false, false));

    #region Diagnostics

    /// <summary>
    /// Updated under _dataLock by the stream handler and its UI callback; the times are UTC.
    /// </summary>
    public long MessagesReceived { get; private set; }
    public long TickersReceived { get; private set; }
    public long TicksApplied { get; private set; }
    public DateTime? LastMessageAt { get; private set; }
    public DateTime? StreamStartedAt { get; private set; }
    /// <summary>
    /// Both are 0 while no view is attached.
    /// </summary>
    public int LayoutCount => Dialog?.cursorHost.GetRecalcCount() ?? 0;
    public int ArrangeCount => Dialog?.cursorHost.GetArrangeCount() ?? 0;

    // Rendered coin order (e.g. "BTC,ETH").
    public string Coins
    {
        get
        {
            // Ordered by Position, the rank index assigned in RunLoadAsync.
            lock (_dataLock)
                return string.Join(",", _coins.Values.OrderBy(c => c.Position()).Select(c => c.Market.Symbol));
        }
    }

    #endregion

    #region Start / Stop

    protected override async Task OnLoaded()
    {
        await TriggerService.Subscribe<WebsocketNotification>(this, OnWebSocketNotification);
        await TriggerService.Subscribe<TickersUpdated>(this, OnTickersUpdated);
        await TriggerService.Subscribe<ExchangeAdded>(this, OnExchangeAdded);
        await TriggerService.Subscribe<ExchangeRemoved>(this, OnExchangeRemoved);

        // The timer must exist before StartAsync, which calls _timer.Start().
        _timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = RefreshPeriod };
        _timer.Tick += OnRefreshTick;

        await StartAsync();
    }

    protected override async Task OnClosing(CancelEventArgs e)
    {
        // Set first, so a StartAsync that resumes later opens no stream and starts no timer, and
        // loads that have not begun return false.
        _closed = true;
        Dialog?.ExitFullscreen();
        _timer?.Stop();
        TriggerService.UnsubscribeFromAll(this);
        await StopAsync();
    }

    private async Task StartAsync()
    {
        try
        {
            State = TickerWallState.Loading;

            var exchange = await GetSuitableExchangeAsync();

            // The old stream is stopped before _exchangeId is cleared, because StopAsync needs the
            // id to unregister.
            if (exchange == null)
            {
                await StopAsync();
                _exchangeId = null;
                State = TickerWallState.NoExchange;
                return;
            }

            // When the data source changes, stop the old stream
            if (_exchangeId != exchange.Id)
                await StopAsync();

            _exchangeId = exchange.Id;
            ExchangeTitle = exchange.Title;

            // Markets are awaited first because RunLoadAsync keeps only tickers whose symbol
            // matches a loaded market id.
            await MarketRequestsService.WaitForTheMarketsToLoad(exchange.Id);

            _retriesLeft = 2;
            // LoadAsync returns false when no ticker passes the filters.
            if (!await LoadAsync(true, false))
                // No tickers yet — wait for them and load again.
                _ = LoadWhenTickersReadyAsync(exchange.Id);

            // Don't open a stream after closing, nor a second one
            if (!_closed && !_streamStarted)
            {
                await TickerRequestService.RegisterForTickerStream(exchange.Id);
                _streamStarted = true;
                StreamStartedAt = DateTime.UtcNow;
            }

            if (!_closed)
                _timer.Start();
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Ticker wall start");
        }
    }

    private async Task StopAsync()
    {
        // Does nothing unless a stream was registered for a known exchange. The flag is cleared
        // before the await, so a failed unregister is only logged and a later start can register
        // again.
        if (!_streamStarted || _exchangeId == null) return;

        _streamStarted = false;

        try
        {
            await TickerRequestService.UnregisterFromTickerStream(_exchangeId);
        }
        catch (Exception e)
        {
            Logger.LogWarning(e, "Ticker wall stop");
        }
    }

    #endregion

    #region Data

    private async Task LoadWhenTickersReadyAsync(string exchangeId)
    {
        await TickerRequestService.WaitForTheTickersToLoad(exchangeId);

        // Skipped if another path has already gone live or the exchange changed while waiting.
        if (State == TickerWallState.Loading && exchangeId == _exchangeId)
            await LoadAsync(true, false);
    }

    // Fetch the markets, re-rank them and apply them on the UI thread.
    // The gate makes the callers run one at a time end to end.
    /// <returns>Whether any tickers were available.</returns>
    private async Task<bool> LoadAsync(bool resetSelection, bool skipIfUnchanged)
    {
        // Release sits in finally, so a failing load cannot block every later load.
        await _gate.WaitAsync();
        try
        {
            return await RunLoadAsync(resetSelection, skipIfUnchanged);
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task<bool> RunLoadAsync(bool resetSelection, bool skipIfUnchanged)
    {
        // There is nothing to load without an exchange or after closing.
        if (_exchangeId == null || _closed) return false;

        // Copied because _exchangeId may change across the awaits below.
        var exchangeId = _exchangeId;

        var markets = await MarketRequestsService.GetMarkets(exchangeId);

        // Markets sharing an id collapse to the first one; a null result gives an empty map.
        _markets = (markets ?? new List<Market>())
            .GroupBy(m => m.Id)
            .ToDictionary(g => g.Key, g => g.First());

        var tickers = await TickerRequestService.GetAll(exchangeId);
        tickers ??= new List<MarketTicker>();

        var tickerMap = new Dictionary<string, MarketTicker>();
        foreach (var ticker in tickers)
        {
            // Keeps USDT-quoted tickers whose price and volume are both present and positive (null
            // fails "is not > 0"), and drops likely stable coins.
            if (ticker.QuoteSymbol != "USDT") continue;
            if (ticker.Price is not > 0 || ticker.Volume is not > 0) continue;
            if (StableCoins.IsLikelyStableCoin(ticker.BaseSymbol, ticker.High, ticker.Low, ticker.Change)) continue;

            // Tickers without a matching market are dropped; a later ticker with the same key
            // overwrites an earlier one.
            var key = ticker.Symbol.ToUpperInvariant();
            if (_markets.ContainsKey(key)) tickerMap[key] = ticker;
        }

        // False tells StartAsync to wait for tickers and try again.
        if (tickerMap.Count == 0) return false;

        List<string> ranks;
        lock (_dataLock)
        {
            // Ranks by volume up to Count, passing the current coin keys as the existing
            // selection, or null to rank from scratch.
            ranks = TopItemPicker.SelectTopRanked(
                tickerMap.ToDictionary(k => k.Key, v => v.Value.Volume.Value),
                resetSelection ? null : _coins.Keys.ToList(),
                Count);

            // Used by the TickersUpdated retries: if the new order equals the shown order, tiles
            // are left untouched but true is still returned.
            if (skipIfUnchanged && ranks.SequenceEqual(
                    _coins.Values.OrderBy(c => c.Position()).Select(c => c.Market.Symbol)))
                return true;

            // Existing entries, with their tiles and streamed prices, are reused for symbols that
            // stay ranked; coins that drop out are discarded.
            var newCoins = new Dictionary<string, CoinEntry>();
            var position = 0;
            foreach (var symbol in ranks)
            {
                var ticker = tickerMap[symbol];

                if (!_coins.TryGetValue(symbol, out var coin))
                {
                    var market = _markets[symbol];
                    var price = ticker.Price.Value;
                    coin = new CoinEntry(market, PriceDecimals(market, price));
                    coin.SetLastPrice(price);
                    // The open price is derived from the percent change, open = price / (1 +
                    // change/100); for example, price 110 and change 10 give 110 / 1.1 = 100. A
                    // missing change, or one at or below -100 (which would divide by zero or go
                    // negative), gives 0.
                    coin.SetOpen(ticker.Change is decimal change && change > -100
                        ? price / (1 + change / 100)
                        : 0);
                }

                // Every kept coin gets fresh volume and rank, but keeps its last streamed price
                // and open.
                coin.Volume = ticker.Volume.Value;
                coin.SetPosition(position++);
                newCoins[symbol] = coin;
            }

            _coins = newCoins;
        }

        var ranked = ranks.Select(symbol => _coins[symbol]).ToList();

        // Awaited so the gate stays held until the UI has applied this ranking.
        await Application.Current.Dispatcher.InvokeAsync(() =>
        {
            ShowCoins(ranked);
            State = TickerWallState.Live;
        });
        return true;
    }

    // Lay the coins out and apply them. Must run on the UI thread.
    private void ShowCoins(List<CoinEntry> ranked)
    {
        var layout = Dialog?.cursorHost;
        // Returns early with no view or no coins, which also keeps Max below from throwing on an
        // empty list.
        if (layout == null || ranked.Count == 0) return;

        var maxVolume = (double)ranked.Max(c => c.Volume);

        var tiles = new List<TickerTile>(ranked.Count);
        var weights = new List<double>(ranked.Count);

        foreach (var coin in ranked)
        {
            if (coin.Tile() == null)
            {
                coin.SetTile(new TickerTile(coin.Market.BaseSymbol)
                {
                    Command = OpenChartCommand,
                    CommandParameter = coin.Market.Symbol
                });
                coin.Tile().SetItemsAndPrice(
                    PriceFormatter.ToSegments(coin.LastPrice(), coin.Decimals()),
                    PriceFormatter.PercentChange(coin.LastPrice(), coin.Open()));
            }

            tiles.Add(coin.Tile());
            weights.Add(SizeByVolume ? SegmentLayout.ScaleFactor((double)coin.Volume, maxVolume) : 1);
        }

        layout.SetTiles(tiles, weights);
    }

    /// <summary>
    /// A non-negative market precision wins. Otherwise a non-positive price gets 2, and any other
    /// price gets 3 minus floor(log10(price)), clamped to 0..10. For example, 0.0123 gives
    /// floor(-1.91) = -2 and 5 decimals, 1.5 gives 3, and 45000 gives -1, clamped to 0.
    /// </summary>
    private static int PriceDecimals(Market market, decimal price)
    {
        var precision = market.Limits?.PricePrecision;
        if (precision is int decimals && decimals >= 0) return decimals;

        if (price <= 0) return 2;

        var magnitude = (int)Math.Floor(Math.Log10((double)price));
        return Math.Max(0, Math.Min(10, 3 - magnitude));
    }

    private void OnWebSocketNotification(WebsocketNotification notification)
    {
        // Only ticker stream messages matter here; other WebSocket notifications are ignored.
        if (notification is TickerStreamUpdate update)
            OnTickerStreamUpdate(update);
    }

    // WebSocket thread: update numbers for the currently shown coins, no ranking.
    private void OnTickerStreamUpdate(TickerStreamUpdate notification)
    {
        if (notification.ExchangeId != _exchangeId || _closed) return;

        // Collected on the WS thread, pushed to the UI in one batch per message.
        List<(CoinEntry Coin, List<TextToken> Tokens, int Sign, decimal? PricePercent)> updates = null;
        // The same lock as RunLoadAsync, so a rerank cannot replace _coins partway through a
        // message.
        lock (_dataLock)
        {
            MessagesReceived++;
            TickersReceived += notification.Tickers.Count;
            LastMessageAt = DateTime.UtcNow;

            foreach (var ticker in notification.Tickers)
            {
                // The raw ticker symbol is used as the key; coins not ranked or without a tile are
                // skipped.
                if (!_coins.TryGetValue(ticker.Symbol, out var coin) || coin.Tile() == null) continue;

                // +1, -1 or 0 compared with the previous price; it is passed to the tile together
                // with the new price.
                var sign = Math.Sign(ticker.Last - coin.LastPrice());
                var open = ticker.Open;

                // The price and open are stored either way, but UI work is queued only when one of
                // them moved.
                var changed = sign != 0 || open != coin.Open();

                coin.SetLastPrice(ticker.Last);
                coin.SetOpen(open);

                if (changed)
                    (updates ??= new List<(CoinEntry, List<TextToken>, int, decimal?)>())
                        .Add((coin, PriceFormatter.ToSegments(ticker.Last, coin.Decimals()), sign, PriceFormatter.PercentChange(ticker.Last, open)));
            }
        }

        if (updates == null) return;

        // BeginInvoke keeps the WebSocket thread from waiting on the UI; all changes from one
        // message are applied in a single dispatcher call.
        Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
        {
            foreach (var (coin, tokens, sign, percent) in updates)
                coin.Tile().UpdateItems(tokens, sign, percent, DateTime.UtcNow);

            lock (_dataLock) TicksApplied += updates.Count;
        }));
    }

    #endregion

    #region Events

    private void OnTickersUpdated(TickersUpdated notification)
    {
        // While Loading, any ticker update triggers a full load. Once live, at most _retriesLeft
        // further reloads run, each skipped if the ranking is unchanged.
        if (notification.ExchangeId != _exchangeId) return;

        if (State == TickerWallState.Loading)
        {
            _ = LoadAsync(true, false);
            return;
        }

        if (_retriesLeft > 0)
        {
            _retriesLeft--;
            _ = LoadAsync(true, true);
        }
    }

    // Periodic refresh; keeps the current selection
    private void OnRefreshTick(object sender, System.EventArgs e)
    {
        _ = LoadAsync(false, false);
    }

    private void OnExchangeAdded(ExchangeAdded notification)
    {
        // Acts only when no exchange is in use; the start is queued on the UI dispatcher.
        if (State == TickerWallState.NoExchange)
            Application.Current.Dispatcher.BeginInvoke(new Action(() => _ = StartAsync()));
    }

    private void OnExchangeRemoved(ExchangeRemoved notification)
    {
        // Only removal of the exchange currently in use matters.
        if (notification.ExchangeId != _exchangeId) return;

        Application.Current.Dispatcher.BeginInvoke(new Action(ResetAndRestart));
    }

    /// <summary>
    /// The stream is stopped while _exchangeId is still set. Then the coins and tiles are cleared,
    /// and StartAsync either picks another exchange or shows NoExchange.
    /// </summary>
    private async void ResetAndRestart()
    {
        await StopAsync();

        _exchangeId = null;
        lock (_dataLock) _coins = new Dictionary<string, CoinEntry>();

        Dialog?.cursorHost.SetTiles(new List<TickerTile>(), new List<double>());
        _ = StartAsync();
    }

    private async void AddFirstExchange()
    {
        // IsBusy keeps repeated clicks from adding several exchanges at once.
        if (IsBusy) return;

        try
        {
            IsBusy = true;

            var list = await ExchangeRequestsService.GetSupportedExchanges();
            foreach (var exchange in list)
            {
                if (exchange.IsDisabled) continue;

                // Candidates are instantiated only to query their mode and props; the first
                // enabled spot exchange with an all-market stream is titled and added, and the
                // loop stops there.
                var instance = (ExchangeBase)Activator.CreateInstance(exchange.Type);
                if (instance.TradingMode != TradingMode.Spot) continue;

                var props = await ApiProvider.Get<IExchangeDataApi>(instance).GetProps();
                if (!props.HasAllMarketTickerStream) continue;

                var info = await ApiProvider.Get<IAccountApi>(instance).GetPublicInfo();
                instance.Title = info.Name;

                await ExchangeRequestsService.Add(instance);
                return;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Ticker wall add exchange");
        }
        finally
        {
            IsBusy = false;
        }
    }

    #endregion

    /// <summary>
    /// A public exchange with an all-market ticker stream.
    /// </summary>
    private async Task<ExchangeBase> GetSuitableExchangeAsync()
    {
        // Returns the first spot exchange, in list order, whose props report an all-market ticker
        // stream, or null if none does; a null list counts as empty.
        var list = await ExchangeRequestsService.GetExchanges();

        foreach (var exchange in list ?? new List<ExchangeBase>())
        {
            if (exchange.TradingMode != TradingMode.Spot) continue;
            var props = await ExchangeRequestsService.GetProps(exchange.Id);
            if (props?.HasAllMarketTickerStream == true) return exchange;
        }

        return null;
    }

    /// <summary>
    /// Per-coin state that the load path and the stream handler change under _dataLock; Decimals is
    /// fixed when the entry is created, even if the price later moves by an order of magnitude.
    /// </summary>
    private sealed class CoinEntry
    {
        private readonly int _decimals;
        private decimal _lastPrice;
        private decimal _open;
        private int _position;
        private TickerTile _tile;

        public CoinEntry(Market market, int decimals)
        {
            Market = market;
            _decimals = decimals;
        }

        public Market Market { get; }

        public int Decimals() => _decimals;

        public decimal LastPrice() => _lastPrice;
        public void SetLastPrice(decimal value) => _lastPrice = value;

        public decimal Open() => _open;
        public void SetOpen(decimal value) => _open = value;

        public decimal Volume { get; set; }

        public int Position() => _position;
        public void SetPosition(int value) => _position = value;

        public TickerTile Tile() => _tile;
        public void SetTile(TickerTile value) => _tile = value;
    }
}
