/*
 * Shows a screener tab that lists markets for a chosen exchange, quote symbol and preset, filters
 * them by base-currency prefix and keeps their tickers current from pushed notifications.
 * Selection setters write each choice into the cached screener settings and start follow-up loads
 * without awaiting them. Market loads run on the thread pool, and each is tagged with a version
 * number so only the newest one publishes its list and clears the busy flag. OnLoaded must run
 * first: it builds the quick-charts panel, subscribes to ticker updates and fetches the asset info
 * that market rows are matched against.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Ixvanix.App.ViewModels;
using Ixvanix.App.ViewModels.Exchanges;
using Ixvanix.App.ViewModels.Markets;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.AssetInfo;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Requests.Requests;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;
using EvtaRia.Controls.TabsControl;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

internal sealed partial class ScreenerDialogViewModel : DialogViewModel<ScreenerDialogView>, IReopenableTab
{
	/// <summary>
	/// Created in OnLoaded and closed in OnClosing, so OnClosing depends on OnLoaded having run.
	/// </summary>
	private QuickChartsDialogViewModel quickChartsDialog;
	/// <summary>
	/// Filled on the first read of Settings; every selection setter writes into this same object.
	/// </summary>
	private SettingsScreener cachedSettings;
	private bool quickChartsVisible;
	private bool searchVisible;
	private string selectedExchangeId;
	private string selectedQuoteSymbol;
	private string selectedPresetCode;
	private List<ExchangeViewModel> exchanges;
	private List<string> quoteSymbols;
	private List<ScreenerPreset> presets;
	/// <summary>
	/// While true, the quote and preset setters still store and persist their value but skip the
	/// reload they would otherwise start.
	/// </summary>
	private bool suppressSelectionReload;
	private ObservableCollection<MarketViewModel> items;
	private ICollectionView view;
	private string filterText;
	private string noticeText;
	/// <summary>
	/// Bumped for each notice shown, so a delayed clear only removes the notice it put up.
	/// </summary>
	private int noticeCounter;
	/// <summary>
	/// Incremented atomically per load. If load 1 and then load 2 start, load 1 finishes, reads 2,
	/// and discards its list and leaves IsBusy alone.
	/// </summary>
	private int marketsLoadVersion;
	private readonly object syncLock = new object();

	public ScreenerDialogViewModel()
	{
		// A new GUID per instance gives each screener tab its own DialogId, which is handed to the
		// quick-charts pin dialog.
		dialogKey = $"Screener_{Guid.NewGuid()}";
	}

	public override object Icon => FlatIcon.Get("ScreenerIcon");

	public ILogger<ScreenerDialogViewModel> Logger { get; set; }
	public IExchangeRequestsService ExchangeRequestsService { get; set; }
	public IMarketRequestsService MarketRequestsService { get; set; }
	public IScreenerRequestService ScreenerRequestService { get; set; }
	public ITickerRequestService TickerRequestService { get; set; }
	public ICoinInfoRequestsService CoinInfoRequestsService { get; set; }
	public ISettingService SettingService { get; set; }
	public IWatchListRequestsService WatchListRequestsService { get; set; }

	public List<CoinInfo> AssetInfos { get; private set; }

	public bool Has24ChangeInfo { get; set; }

	public override string Title => BuildTitle();

	private readonly string dialogKey;
	public string DialogId => dialogKey;

	/// <summary>
	/// The factory builds a fresh instance with a new dialog key, and the second action does
	/// nothing.
	/// </summary>
	public ClosedTab DescribeForReopen() => new(Title, () => new ScreenerDialogViewModel(), () => { }, "screener");

	public SettingsScreener Settings
	{
		get
		{
			// GetSettings is called once per instance; later reads return the same object, so
			// changes made through it are kept together.
			if (cachedSettings != null)
			{
				return cachedSettings;
			}

			cachedSettings = SettingService.GetSettings<SettingsScreener>();

			return cachedSettings;
		}
	}

	public string NoticeText
	{
		get => noticeText;

		// Change is raised only on a real change, which is why AddMarketToCharts sets null first
		// to re-raise the same text.
		set
		{
			// ReSharper disable once ExplicitCallerInfoArgument
			if (value == noticeText)
			{
				return;
			}

			noticeText = value;
			RaisePropertyChanged();
		}
	}

	public string FilterText
	{
		get => filterText;

		set
		{
			// Refresh re-runs PassesFilter on every item; no property change is raised for the
			// text itself.
			filterText = value;

			View?.Refresh();
		}
	}

	public List<ExchangeViewModel> Exchanges
	{
		get => exchanges;

		private set
		{
			// ReSharper disable once ExplicitCallerInfoArgument
			if (Equals(value, exchanges))
			{
				return;
			}

			exchanges = value;
			RaisePropertyChanged();
		}
	}

	public List<string> QuoteSymbols
	{
		get => quoteSymbols;

		private set
		{
			// ReSharper disable once ExplicitCallerInfoArgument
			if (Equals(value, quoteSymbols))
			{
				return;
			}

			quoteSymbols = value;
			RaisePropertyChanged();
		}
	}

	public List<ScreenerPreset> Presets
	{
		get => presets;

		private set
		{
			// ReSharper disable once ExplicitCallerInfoArgument
			if (Equals(value, presets))
			{
				return;
			}

			presets = value;
			RaisePropertyChanged();
		}
	}

	public ICollectionView View
	{
		get => view;

		private set
		{
			// ReSharper disable once ExplicitCallerInfoArgument
			if (Equals(value, view))
			{
				return;
			}

			view = value;
			RaisePropertyChanged();
		}
	}

	/// <summary>
	/// Looked up on each read; null while Exchanges is unset or no exchange has the selected id.
	/// </summary>
	public ExchangeViewModel SelectedExchange => Exchanges?.FirstOrDefault(e => e.Id == SelectedExchangeId);

	public string SelectedExchangeId
	{
		get => selectedExchangeId;

		set
		{
			// ReSharper disable once ExplicitCallerInfoArgument
			if (Equals(value, selectedExchangeId))
			{
				return;
			}

			selectedExchangeId = value;
			RaisePropertyChanged();

			// Persisted and reloaded on every real change, without checking
			// suppressSelectionReload.
			Settings.LastUsedExchangeId = value;

			_ = ReloadSelectionAsync();
		}
	}

	public string SelectedQuoteSymbol
	{
		get => selectedQuoteSymbol;

		set
		{
			// ReSharper disable once ExplicitCallerInfoArgument
			if (value == selectedQuoteSymbol)
			{
				return;
			}

			selectedQuoteSymbol = value;
			RaisePropertyChanged();

			Settings.LastUsedQuoteSymbol = value;

			// Changing the quote re-evaluates the preset selection unless suppressed.
			if (!suppressSelectionReload)
			{
				_ = RefreshPresetSelectionAsync();
			}
		}
	}

	public string SelectedPresetCode
	{
		get => selectedPresetCode;

		set
		{
			// ReSharper disable once ExplicitCallerInfoArgument
			if (Equals(value, selectedPresetCode))
			{
				return;
			}

			selectedPresetCode = value;
			RaisePropertyChanged();

			Settings.LastUsedPreset = value;

			// A new preset starts a market load on the thread pool unless suppressed.
			if (!suppressSelectionReload)
			{
				_ = RunMarketsInBackgroundAsync();
			}
		}
	}

	public ITriggerService TriggerService { get; set; }

	public bool IsSearchVisible
	{
		get => searchVisible;

		private set
		{
			if (searchVisible == value)
			{
				return;
			}

			searchVisible = value;

			// Hiding the search clears the filter, which refreshes the view so all items show
			// again.
			if (!value)
			{
				FilterText = null;
			}

			RaisePropertyChanged();
		}
	}

	public ICommand ToggleSearchCommand => new DelegateCommand(ToggleSearch);
	public ICommand OpenSettings => new DelegateCommand(OpenSettingsDialog);
	public ICommand AddToChartsCommand => new DelegateCommand<MarketViewModel>(AddMarketToCharts);
	public ICommand PinToQuickChartsCommand => new DelegateCommand<MarketViewModel>(PinToQuickChartsAsync);
	public ICommand OpenMarketInNewTabCommand => new DelegateCommand<MarketViewModel>(OpenMarketInNewTab);
	public ICommand ChangeViewModeCommand => new DelegateCommand<ScreenerViewMode>(SetViewMode);

	public bool IsQuickChartsVisible
	{
		get => quickChartsVisible;

		set
		{
			if (value == quickChartsVisible)
			{
				return;
			}

			quickChartsVisible = value;
			RaisePropertyChanged();

			// The quick-charts column is opened to a fixed 480 pixels or collapsed to zero.
			if (value)
			{
				Dialog.splitterColumn.Width = new GridLength(480);
			}
			else
			{
				Dialog.splitterColumn.Width = new GridLength(0);
			}
		}
	}

	public ObservableCollection<MarketViewModel> Items
	{
		get => items;

		set
		{
			// ReSharper disable once ExplicitCallerInfoArgument
			if (Equals(value, items))
			{
				return;
			}

			items = value;
			RaisePropertyChanged();
		}
	}

	public ScreenerViewMode ViewMode
	{
		// No backing field: the mode lives only in settings, so it is persisted on change.
		get => Settings.ScreenerViewMode;

		set
		{
			// ReSharper disable once ExplicitCallerInfoArgument
			if (value == Settings.ScreenerViewMode)
			{
				return;
			}

			Settings.ScreenerViewMode = value;
			RaisePropertyChanged();
		}
	}

	public System.Collections.IEnumerable ViewMenuItems => BuildViewMenuItems();

	/// <summary>
	/// An iterator, so each read of ViewMenuItems yields new items; the check state is evaluated
	/// through the lambda each time.
	/// </summary>
	protected System.Collections.IEnumerable BuildViewMenuItems()
	{
		yield return new MenuItemViewModel(
		                                   Loc.Get("Screener.DataView"),
		                                   () => ViewMode = ScreenerViewMode.Compact,
		                                   () => ViewMode == ScreenerViewMode.Compact
		                                  );

		yield return new MenuItemViewModel(
		                                   Loc.Get("Screener.QuickView"),
		                                   () => ViewMode = ScreenerViewMode.Relaxed,
		                                   () => ViewMode == ScreenerViewMode.Relaxed
		                                  );
	}

	protected override async Task OnLoaded()
	{
		// The quick-charts panel fills the screener's column (its browser has no size of its own to center in a box).
		Dialog.filterOverlay.ShowStaticDialog(quickChartsDialog = new QuickChartsDialogViewModel(this, Dialog.resultOverlay).BuildUp(), true);

		// Updates arriving before markets load do nothing, since LoadTickersAsync returns while
		// Items is empty.
		await TriggerService.Subscribe<TickersUpdated>(this, OnTickersUpdated);

		PropertyChangedEventManager.AddHandler(Loc.Current, OnLocalizationChanged, string.Empty);

		// Not awaited, so initial data loads alongside the asset-info request below.
		_ = LoadInitialDataAsync();

		AssetInfos = await CoinInfoRequestsService.GetAllAssetsBasicInfo();

		// Started only after AssetInfos is set, because each market row looks up its CoinInfo
		// there.
		_ = Task.Run(LoadMarketsAsync);
	}

	private void OnLocalizationChanged(object sender, PropertyChangedEventArgs e)
	{
		_ = LoadPresetsAsync();
	}

	protected override Task OnClosing(System.ComponentModel.CancelEventArgs e)
	{
		quickChartsDialog.CloseDialog(true);

		return Task.CompletedTask;
	}

	private void ToggleSearch()
	{
		IsSearchVisible = !IsSearchVisible;

		if (!IsSearchVisible)
		{
			FilterText = null;
		}
	}

	/// <summary>
	/// Navigation goes through a message on the trigger service rather than opening a dialog here.
	/// </summary>
	private void OpenSettingsDialog()
	{
		var message = new NavigateMessage();
		message.SetTargetType(typeof(ScreenerSettingsViewModel));
		TriggerService.Push(message);
	}

	private async void PinToQuickChartsAsync(MarketViewModel market)
	{
		var dialog = new AddToQuickChartsViewModel(market, DialogId).BuildUp();

		await Dialog.resultOverlay.ShowDialog(dialog.AsTitleDialog());

		// The quick-charts panel is shown only when the pin dialog was confirmed.
		if (dialog.DialogResult)
		{
			IsQuickChartsVisible = true;
		}
	}

	private async void AddMarketToCharts(MarketViewModel market)
	{
		var addChartDialog = new AddToMultiChartViewModel(market).BuildUp();

		await Dialog.resultOverlay.ShowDialog(addChartDialog.AsTitleDialog());

		if (!addChartDialog.DialogResult)
		{
			return;
		}

		// Adding A stamps 1, adding B a second later stamps 2; when A's 3-second wait ends 1
		// differs from 2, so B's notice stays until its own wait ends.
		var noticeStamp = ++noticeCounter;
		NoticeText = null;
		NoticeText = Loc.Get("Screener.ChartAdded");

		await Task.Delay(3000);

		if (noticeStamp == noticeCounter)
		{
			NoticeText = null;
		}
	}

	/// <summary>
	/// A custom title needs all three selections; a preset code not found in Presets leaves the
	/// name part empty.
	/// </summary>
	private string BuildTitle() =>
		SelectedExchange is { } exchange &&
		SelectedPresetCode is { } preset &&
		SelectedQuoteSymbol is { } quoteSymbol
			? $"{exchange.Title} - {quoteSymbol} - {Presets.FirstOrDefault(p => p.Code == preset)?.Name}"
			: Loc.Get("Screener.Title");

	/// <summary>
	/// Well-known quotes come first in their listed order, then any others alphabetically. Quotes
	/// {XYZ, BTC, USDT, ABC} give USDT, BTC, ABC, XYZ; blank quotes and duplicates are dropped.
	/// </summary>
	private List<string> BuildQuoteSymbols(List<Market> markets)
	{
		var quoteSymbols = new List<string>(["USDT", "USDC", "USD", "BTC", "ETH", "EUR", "BUSD", "DAI", "BNB", "FDUSD", "TRY", "JPY", "GBP", "AUD", "BRL", "KRW", "IDR", "RUB", "PLN", "UAH"]);

		var supportedQuotes = markets.Select(m => m.QuoteSymbol).Where(m => !string.IsNullOrWhiteSpace(m)).Distinct().ToList();

		return quoteSymbols.Where(supportedQuotes.Contains)
		                   .Concat(supportedQuotes.Except(quoteSymbols).OrderBy(s => s))
		                   .ToList();
	}

	private async Task LoadExchangePropsAsync()
	{
		var props = await ExchangeRequestsService.GetProps(SelectedExchangeId);

		Has24ChangeInfo = props.Has24HrPriceChangeInfo;
		// Has24ChangeInfo is an auto-property, so change is raised by hand here.
		RaisePropertyChanged(() => Has24ChangeInfo);
	}

	private async Task LoadMarketsAsync()
	{
		var loadVersion = System.Threading.Interlocked.Increment(ref marketsLoadVersion);
		IsBusy = true;
		// Clearing Items and View first empties the grid while the new list loads.
		Items = null;
		View = null;
		RaisePropertyChanged(() => Title);

		try
		{
			// The three selections are read at the moment of the call, so a later change needs its
			// own load.
			var list = await ScreenerRequestService.GetMarkets(SelectedExchangeId, SelectedQuoteSymbol, SelectedPresetCode);

			var viewModels = new List<MarketViewModel>();
			var currentExchangeViewModel = SelectedExchange;

			foreach (var market in list)
			{
				// Base symbols match asset symbols case-insensitively; CoinInfo stays null when no
				// asset matches.
				var vm = new MarketViewModel(market, currentExchangeViewModel)
				         {
					         CoinInfo = AssetInfos.FirstOrDefault(a => a.Symbol.Equals(market.BaseSymbol, StringComparison.OrdinalIgnoreCase))
				         };

				viewModels.Add(vm);
			}

			GuiUtils.Invoke(() =>
			                {
				                // Checked on the UI thread so a newer load started meanwhile wins
				                // and this list is dropped.
				                if (loadVersion != System.Threading.Volatile.Read(ref marketsLoadVersion)) return;
				                Items = new ObservableCollection<MarketViewModel>(viewModels);
				                View = CollectionViewSource.GetDefaultView(Items);
				                // Setting the filter on the new view applies the current
				                // FilterText to the fresh list.
				                View.Filter = PassesFilter;
			                });

			// Exchange props are refetched after each load and not awaited.
			_ = LoadExchangePropsAsync();
		}
		finally
		{
			// Only the newest load clears the busy flag, so an older one finishing early cannot
			// hide the indicator.
			if (loadVersion == System.Threading.Volatile.Read(ref marketsLoadVersion))
			{
				IsBusy = false;
			}
		}
	}

	private async Task RunMarketsInBackgroundAsync()
	{
		_ = Task.Run(LoadMarketsAsync);
	}

	private async Task LoadTickersAsync(string exchangeId)
	{
		try
		{
			// Nothing is requested until a market list has been published.
			if (Items?.Any() != true)
			{
				return;
			}

			var tickers = await TickerRequestService.GetAll(exchangeId);

			// A snapshot, so replacing Items during the loop does not change what is iterated.
			foreach (var item in Items.ToList()) // ToList used to make a local snapshot
			{
				// Pairs match ticker symbols exactly and case-sensitively; unmatched items receive
				// a null ticker.
				var ticker = tickers.FirstOrDefault(t => t.Symbol == item.Pair);
				item.UpdateTicker(ticker);
			}
		}
		catch (Exception e)
		{
			// Failures are logged and not rethrown, so one bad update does not stop later ones.
			Logger.LogError(e, "Markets vms load tickers");
		}
	}

	private async void OnTickersUpdated(TickersUpdated update)
	{
		// The update's exchange id is used for the request, not SelectedExchangeId.
		_ = LoadTickersAsync(update.ExchangeId);
	}

	/// <summary>
	/// A null or empty filter keeps every row; otherwise rows are kept by case-insensitive prefix
	/// on BaseCurrency, so "bt" keeps BTC.
	/// </summary>
	private bool PassesFilter(object obj)
	{
		var vm = (MarketViewModel)obj;
		var result = true;

		if (!string.IsNullOrEmpty(FilterText))
		{
			result = vm.BaseCurrency.StartsWith(FilterText, StringComparison.OrdinalIgnoreCase);
		}

		return result;
	}

	private void SetViewMode(ScreenerViewMode viewMode)
	{
		ViewMode = viewMode;
	}

	private void OpenMarketInNewTab(MarketViewModel item)
	{
		// The market opens as a new trading page tab.
		TabsControlManager.Instance.Open(new TradingPageViewModel(item, null).BuildUp(), null);
	}
}
