/*
 * Drives a market picker for one exchange. Once loaded, it has the injected catalog fill and
 * filter the market list in the background, then fetches chart presets for that exchange. The list
 * is filtered by a base-currency prefix and a quote-currency chip, and the chip row collapses when
 * there are many types. Choosing a market, submitting a preset or switching exchange either
 * notifies SelectionSubmitted handlers or closes the dialog. Cancelled and SwitchToExchange tell
 * callers how the dialog ended, and closing disposes the catalog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Ixvanix.App.ViewModels.Markets;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models;
using Ixvanix.Requests.Requests;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using Ixvanix.App.ViewModels.Exchanges;
using QualaFen.Views;

sealed class MarketSelectorViewModel : DialogViewModel<MarketSelectionView> {
    internal MarketSelectorViewModel(ExchangeViewModel exchange, bool requiresButtonSelection) {
        _requiresButtonSelection = requiresButtonSelection;
        _exchange = exchange;
    }

    public ILogger<MarketSelectorViewModel> Logger { get; set; }
    public IMarketRequestsService MarketRequests { get; set; }

    public IMultiChartsRequestsService MultiChartsRequestsService { get; set; }

    public IMarketCatalog ViewModelService { get; set; }

    public ICommand ChooseMarketTypeChipCommand => new RelayCommand<ExpandableItem>(ApplyMarketTypeChipSelection);

    /// <summary>
    /// Items, View and MarketTypes all read through the catalog; LoadMarketsAsync raises change
    /// notifications for View and MarketTypes after the catalog is filled.
    /// </summary>
    public ObservableCollection<MarketViewModel> Items => ViewModelService.Items;

    public ICollectionView View => ViewModelService.View;
    public ObservableCollection<string> MarketTypes => ViewModelService.MarketTypes;
    public bool Has24HrChangeInfo => Exchange.Props?.Has24HrPriceChangeInfo ?? false;

    public MarketViewModel SelectedMarket {
        get => _selectedMarket;
        set {
            _selectedMarket = value;
            RaisePropertyChanged(() => SelectedMarket);
        }
    }

    public bool RequiresButtonSelection => _requiresButtonSelection;

    public bool HidePresetsButton { get => _hidePresetsButton; set => _hidePresetsButton = value; }

    public bool IsPresetSelected => SelectedPreset != null && IsPresetsSelectorVisible;

    public string FilterText {
        get => _filterText;
        set {
            // Refreshing the view reruns FilterMarket with the new prefix; no property change is
            // raised for FilterText itself.
            _filterText = value;
            View?.Refresh();
        }
    }

    public string SelectedMarketType {
        get => _selectedMarketType;
        set {
            if(_selectedMarketType != value) {
                _selectedMarketType = value;
                View?.Refresh();
                UpdateMarketTypeChips();
            }
        }
    }

    public IReadOnlyList<ExpandableItem> MarketTypeChips {
        get => _marketTypeChips;
        private set {
            _marketTypeChips = value;
            RaisePropertyChanged(nameof(MarketTypeChips));
        }
    }

    void ApplyMarketTypeChipSelection(ExpandableItem item) {
        if(item == null) {
            return;
        }

        if(item.IsToggle) {
            _marketTypeChipsExpanded = !_marketTypeChipsExpanded;
            UpdateMarketTypeChips();
            return;
        }

        SelectedMarketType = item.Name;
    }

    void UpdateMarketTypeChips() {
        var allItems = MarketTypes == null ? new List<string>() : new List<string>(MarketTypes);
        // An unknown or null selection is replaced by the first type. The setter then calls back
        // into this method, which builds the chips, so this call returns early.
        if(allItems.Count > 0 && !allItems.Contains(_selectedMarketType)) {
            SelectedMarketType = allItems[0];
            return;
        }

        bool collapsible = allItems.Count > MarketTypesInitialVisibleCount;
        bool collapsed = collapsible && !_marketTypeChipsExpanded;
        // Example with 10 types, collapsed: the first 6 are shown, and a selected 9th type is
        // appended to make 7. The count chip then reports 10 - 7 = 3 hidden. With 8 or fewer types
        // no count chip is added; when expanded, it carries 0.
        List<string> visibleItems = collapsed ? allItems.Take(MarketTypesInitialVisibleCount - 2).ToList() : allItems;
        if(collapsed && _selectedMarketType != null && !visibleItems.Contains(_selectedMarketType)) {
            visibleItems.Add(_selectedMarketType);
        }

        var chipItems = visibleItems.Select(CreateMarketTypeChip).ToList();
        if(collapsible) {
            chipItems.Add(ExpandableItem.CreateCountItem(collapsed ? allItems.Count - visibleItems.Count : 0));
        }

        MarketTypeChips = chipItems;
    }

    public ICommand SelectionChangedCommand => new RelayCommand<SelectionChangedEventArgs>(OnSelectionChanged);

    /// <summary>
    /// Created once and cached. It always notifies SelectionSubmitted handlers, but closes the
    /// dialog itself only for a preset chosen while the preset selector is visible. CanExecute
    /// needs a preset in preset mode and a market otherwise.
    /// </summary>
    public ICommand SubmitSelectionCommand => _submitSelectionCommand ??= new DelegateCommand(() => {
        SelectionSubmitted?.Invoke(this, EventArgs.Empty);
        if(IsPresetSelected) {
            CloseDialog(true);
        }
    }, () => IsPresetsSelectorVisible ? SelectedPreset != null : SelectedMarket != null);

    public ICommand CancelCommand => new RelayCommand(Cancel);

    protected override ICommand EscCommand => CancelCommand;

    public bool Cancelled { get => _cancelled; private set => _cancelled = value; }

    protected override bool IsFocused() => Dialog.IsKeyboardFocusWithin;

    public override Type DialogControl => typeof(MarketSelectionView);

    public ExchangeViewModel Exchange => _exchange;

    public IReadOnlyList<ExchangeViewModel> AvailableExchanges {
        get => _availableExchanges;
        set {
            _availableExchanges = value ?? Array.Empty<ExchangeViewModel>();
            RaisePropertyChanged(nameof(AvailableExchanges));
            RaisePropertyChanged(() => ChosenExchange);
        }
    }

    public ExchangeViewModel ChosenExchange {
        get => AvailableExchanges.FirstOrDefault(IsCurrentExchange) ?? Exchange;
        set {
            // Ignores null, the current exchange, and any further choice once a switch is pending.
            // A new choice is stored in SwitchToExchange and closes the dialog with false.
            if(value == null || value.Id == Exchange.Id || SwitchToExchange != null) {
                return;
            }

            SwitchToExchange = value;
            CloseDialog(false);
        }
    }

    public ExchangeViewModel SwitchToExchange { get; private set; }

    public bool IsPresetsSelectorVisible {
        get => _isPresetsSelectorVisible;
        set {
            if(value == _isPresetsSelectorVisible) {
                return;
            }

            _isPresetsSelectorVisible = value;
            RaisePropertyChanged(nameof(IsPresetsSelectorVisible));
        }
    }

    public List<ChartsPreset> Presets {
        get => _presets;
        private set => _presets = value;
    }

    public ChartsPreset SelectedPreset {
        get => _selectedPreset;
        set {
            if(Equals(value, _selectedPreset)) {
                return;
            }

            _selectedPreset = value;
            RaisePropertyChanged(nameof(SelectedPreset));
        }
    }

    /// <summary>
    /// Compare-and-swap loop: the handler is combined with the delegate just read, and the loop
    /// retries if another thread replaced SelectionSubmitted in between, so concurrent adds and
    /// removes are not lost.
    /// </summary>
    public void AddConfirmedHandler(EventHandler handler) {
        EventHandler stored;
        EventHandler value;
        do {
            stored = SelectionSubmitted;
            value = (EventHandler)Delegate.Combine(stored, handler);
        } while(Interlocked.CompareExchange(ref SelectionSubmitted, value, stored) != stored);
    }

    /// <summary>
    /// Same loop as AddConfirmedHandler, but removing; removing a handler that is not attached
    /// leaves the list unchanged.
    /// </summary>
    public void RemoveConfirmedHandler(EventHandler handler) {
        EventHandler stored;
        EventHandler value;
        do {
            stored = SelectionSubmitted;
            value = (EventHandler)Delegate.Remove(stored, handler);
        } while(Interlocked.CompareExchange(ref SelectionSubmitted, value, stored) != stored);
    }

    protected override Task OnLoaded() {
        // Loading runs on a thread-pool task that is not awaited, so OnLoaded returns at once;
        // load errors are logged inside LoadMarketsAsync.
        Task.Run(LoadMarketsAsync);
        GuiUtils.Invoke(FocusDialog, true);
        return Task.CompletedTask;
    }

    protected override Task OnClosing(CancelEventArgs e) {
        ViewModelService.Dispose();
        return Task.CompletedTask;
    }

    public Task ReloadAsync() => LoadMarketsAsync();

    async Task LoadMarketsAsync() {
        // _loaded is set only after the catalog is filled. A reload after a failed filter step
        // therefore tries again, but later calls return at once, even if only the preset fetch
        // failed.
        if(_loaded) {
            return;
        }
        try {
            await ViewModelService.FilterExchangeAsync(Exchange, FilterMarket);
            RaisePropertyChanged(() => View);
            RaisePropertyChanged(() => MarketTypes);
            // Chip rebuilding goes through GuiUtils.Invoke because this method can be running on
            // the thread-pool task started by OnLoaded.
            GuiUtils.Invoke(UpdateMarketTypeChips, true);
            _loaded = true;
            Presets = await MultiChartsRequestsService.GetChartPresets(Exchange.Id);
            RaisePropertyChanged(() => Presets);
        } catch(Exception ex) {
            Logger.LogError(ex, "Market view model load markets");
        }
    }

    /// <summary>
    /// Example: FilterText "bt" with type "USDT" passes base BTC quoted in USDT. It rejects
    /// ETH/USDT on the prefix and BTC/EUR on the quote. A null type or "ALL" skips the quote check.
    /// </summary>
    bool FilterMarket(object item) {
        MarketViewModel market = item as MarketViewModel;
        bool result = true;
        if(!string.IsNullOrEmpty(FilterText)) {
            result = market.BaseCurrency.StartsWith(FilterText, StringComparison.OrdinalIgnoreCase);
        }

        if(_selectedMarketType != null && _selectedMarketType != "ALL") {
            result = result && market.QuoteCurrency.Equals(_selectedMarketType, StringComparison.OrdinalIgnoreCase);
        }

        return result;
    }

    void Cancel() {
        Cancelled = true;
        CloseDialog(false);
    }

    void OnSelectionChanged(SelectionChangedEventArgs e) {
        // Only the first added item is used; events that only remove items are ignored.
        if(e.AddedItems.Count == 0)
            return;
        SelectMarket((MarketViewModel)e.AddedItems[0]);
    }

    void SelectMarket(MarketViewModel market) {
        try {
            SelectedMarket = market;
            // Without button selection, picking a market submits it at once to SelectionSubmitted
            // handlers.
            if (!RequiresButtonSelection) SelectionSubmitted?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception ex) { Logger.LogError(ex, "Market view selection changed"); }
    }

    ExpandableItem CreateMarketTypeChip(string marketType) {
        return new ExpandableItem(marketType, marketType == _selectedMarketType);
    }

    /// <summary>
    /// Chip collapse threshold. When collapsed, two fewer types than this are listed, plus possibly
    /// the chosen type, leaving room for the count chip.
    /// </summary>
    const int MarketTypesInitialVisibleCount = 8;
    string _filterText;
    string _selectedMarketType;
    MarketViewModel _selectedMarket;
    bool _loaded;
    private bool _isPresetsSelectorVisible;
    private ChartsPreset _selectedPreset;
    private readonly bool _requiresButtonSelection;
    private bool _hidePresetsButton = false;

    private ICommand _submitSelectionCommand;
    private IReadOnlyList<ExpandableItem> _marketTypeChips = Array.Empty<ExpandableItem>();
    private bool _marketTypeChipsExpanded;
    private List<ChartsPreset> _presets;
    private bool _cancelled;
    private readonly ExchangeViewModel _exchange;
    private IReadOnlyList<ExchangeViewModel> _availableExchanges = Array.Empty<ExchangeViewModel>();
    /// <summary>
    /// A plain delegate field rather than an event, so the handler methods can swap it with
    /// Interlocked.CompareExchange.
    /// </summary>
    private EventHandler SelectionSubmitted;

    private bool IsCurrentExchange(ExchangeViewModel exchange) {
        return exchange.Id == Exchange.Id;
    }

    private void FocusDialog() {
        Dialog.Focusable = true;
        Dialog.Focus();
    }
}
