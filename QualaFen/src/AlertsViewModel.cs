/*
 * Backs a page that lists price alerts, filtered by exchange and by symbol text, and whose
 * commands pass removal, reactivation, clearing and creation on to the injected alert service,
 * logging any exception instead of letting it escape. OnLoaded fills the exchange list, refreshes
 * the service and only then attaches FilterCoin to the service's view, so the exchange and text
 * setters re-run that filter through Refresh. The other types support it: a localization wrapper
 * that forwards change events, an "all exchanges" list entry that re-raises its title when the
 * language changes, and the exchange model behind that entry, whose trading is switched off.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ixvanix.App.ViewModels.Exchanges;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Requests.Requests;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;
using EvtaRia.Controls.TabsControl;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

internal sealed class AlertsViewModel : DialogViewModel<AlertsPageDialog>, IReopenableTab
{
    private List<ExchangeViewModel> _exchanges;
    private string _selectedExchangeId;
    private bool _isSearchVisible;
    private string _filterText;

    public AlertsViewModel()
    {
    }

    public override string Title => Loc.Get("Alerts.Page.Title");
    public override object Icon => FlatIcon.Get("AlertIcon");

    /// <summary>
    /// The reopen entry keeps the current title and the key "alerts", and reopens by showing a
    /// freshly built-up page in a sub-dialog.
    /// </summary>
    public ClosedTab DescribeForReopen() => new ClosedTab(Title, () => new AlertsViewModel(), () => Dialog.SubDialog.ShowDialog(new AlertsViewModel().BuildUp()), "alerts");

    public ILogger<AlertsViewModel> Logger { get; set; }

    public IItemsPanel AlertViewModelService { get; set; }

    public IExchangeRequestsService ExchangeRequestsService { get; set; }

    public ICollectionView Alerts => AlertViewModelService?.View;

    public List<ExchangeViewModel> Exchanges
    {
        get => _exchanges;
        private set
        {
            if (Equals(value, _exchanges)) return;
            _exchanges = value;
            RaisePropertyChanged();
        }
    }

    public string SelectedExchangeId
    {
        get => _selectedExchangeId;
        set
        {
            if (value == _selectedExchangeId) return;
            _selectedExchangeId = value;
            RaisePropertyChanged();
            // Re-running the view's filter makes the exchange choice take effect at once; before
            // OnLoaded sets the filter, this refresh shows every item.
            FilteredAlerts?.Refresh();
        }
    }

    public bool IsSearchVisible
    {
        get => _isSearchVisible;
        private set
        {
            if (_isSearchVisible == value) return;
            _isSearchVisible = value;
            // Hiding search also clears the text through its setter, which refreshes the view so
            // hidden text stops narrowing the list.
            if (!value)
            {
                FilterText = null;
            }
            RaisePropertyChanged();
        }
    }

    public string FilterText
    {
        get => _filterText;
        set
        {
            // No equality check and no change notification here, so every assignment, even of the
            // same text, refreshes the view.
            _filterText = value;
            FilteredAlerts?.Refresh();
        }
    }

    /// <summary>
    /// Same view as Alerts, kept separate for the internal refresh and filter calls.
    /// </summary>
    private ICollectionView FilteredAlerts => AlertViewModelService?.View;

    public ICommand ToggleSearchCommand => new DelegateCommand(() => IsSearchVisible = !IsSearchVisible);

    public ICommand OpenSettingsCommand => new DelegateCommand(async () =>
    {
        await TriggerService.PushTypeAsync(typeof(PopupNotificationSettingsViewModel));
    });

    public ICommand RemoveCommand => new DelegateCommand<AlertViewModelBase>(async alert =>
    {
        try
        {
            await AlertViewModelService.RemoveAsync(alert);
        }
        catch (System.Exception ex)
        {
            Logger.LogError(ex, "Alerts page remove");
        }
    });

    public ICommand ReactivateCommand => new DelegateCommand<AlertViewModelBase>(async alert =>
    {
        try
        {
            await AlertViewModelService.ReactivateAsync(alert);
        }
        catch (System.Exception ex)
        {
            Logger.LogError(ex, "Alerts page reactivate");
        }
    });

    public ICommand CreateAlertCommand => new DelegateCommand(async () =>
    {
        try
        {
            var picker = ContainerExtensions.BuildUp(new ExchangeSelectionViewModel());
            picker.MarketSelection = RequirementLevel.Required;
            picker.HidePresetsButton = true;
            await Dialog.SubDialog.ShowDialog(picker);
            // Cancelling the picker, or confirming without a market, ends the flow before the edit
            // dialog opens.
            if (!picker.DialogResult) return;

            var market = picker.MarketSelectionVm?.SelectedMarket;
            if (market == null) return;

            var alertEdit = ContainerExtensions.BuildUp(new CreateAlertDialogViewModel(market));
            await Dialog.SubDialog.ShowDialog(new TitledDialogViewModel(alertEdit));
        }
        catch (System.Exception ex)
        {
            Logger.LogError(ex, "Alerts page create alert");
        }
    });

    public ICommand RemoveAllCommand => new DelegateCommand(async () =>
    {
        try
        {
            // With nothing to remove, no confirmation is shown; only an explicit Yes goes on to
            // ClearAsync.
            if (AlertViewModelService.Items.Count == 0) return;

            var confirm = new TextMessageDialogViewModel(Loc.Get("Alerts.Page.RemoveAllConfirm"), MessageBoxButton.YesNo, MessageBoxImage.Question);
            await Dialog.SubDialog.ShowDialog(confirm);
            if (confirm.Result != MessageBoxResult.Yes) return;

            await AlertViewModelService.ClearAsync();
        }
        catch (System.Exception ex)
        {
            Logger.LogError(ex, "Alerts page remove all");
        }
    });

    public ICommand ClearTriggeredCommand => new DelegateCommand(async () =>
    {
        try
        {
            await AlertViewModelService.ClearTriggeredAsync();
        }
        catch (System.Exception ex)
        {
            Logger.LogError(ex, "Alerts page clear triggered");
        }
    });

    protected override async Task OnLoaded()
    {
        try
        {
            // The "all exchanges" entry goes first, ahead of the exchanges the request service
            // returns.
            var exchanges = new List<ExchangeViewModel> { new AllExchangesViewModel() };
            exchanges.AddRange((await ExchangeRequestsService.GetExchanges()).Select(exchange => new ExchangeViewModel(exchange)));
            Exchanges = exchanges;
            // The field is reset directly, bypassing the setter so no refresh runs before the
            // service is refreshed; the notification then clears the selection in the view.
            _selectedExchangeId = null;
            RaisePropertyChanged(() => SelectedExchangeId);

            await AlertViewModelService.RefreshAsync();
            if (FilteredAlerts != null)
            {
                // The filter is attached only after RefreshAsync, and only if the service exposes
                // a view.
                FilteredAlerts.Filter = FilterCoin;
            }
            RaisePropertyChanged(() => Alerts);
        }
        catch (System.Exception ex)
        {
            Logger.LogError(ex, "Alerts page load");
        }
    }

    /// <summary>
    /// Rejects anything that is not an alert. A non-empty exchange id must match the alert's
    /// exchange exactly, then the text is a case-insensitive substring test: with exchange "a"
    /// selected, an alert on "b" is hidden, and text "btc" matches symbol "BTC/USDT".
    /// </summary>
    private bool FilterCoin(object o)
    {
        var alert = o as AlertViewModelBase;
        if (alert == null) return false;
        if (!string.IsNullOrEmpty(_selectedExchangeId) && alert.Model.ExchangeId != _selectedExchangeId) return false;
        return string.IsNullOrEmpty(_filterText) || alert.SymbolInfo.IndexOf(_filterText, System.StringComparison.OrdinalIgnoreCase) >= 0;
    }

    public ITriggerService TriggerService { get; set; }

    protected override Task OnClosing(CancelEventArgs e)
    {
        // Closing the page disposes the shared alert service, if one was injected.
        AlertViewModelService?.Dispose();
        return Task.CompletedTask;
    }
}

/// <summary>
/// Exposes the localization service's strings by key and re-raises its change events with this
/// object as sender, so bindings to the indexer update when the language changes.
/// </summary>
internal sealed class LocalizationProvider : ILocalizationProvider, INotifyPropertyChanged
{
    private readonly ILocalizationService _localizationService;

    public LocalizationProvider(ILocalizationService localizationService)
    {
        _localizationService = localizationService;
        _localizationService.PropertyChanged += OnPropertyChanged;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public string this[string key] => _localizationService[key];

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        PropertyChanged?.Invoke(this, e);
    }
}

internal sealed class AllExchangesViewModel : ExchangeViewModel
{
    public AllExchangesViewModel() : base(new DisabledTradingExchange())
    {
        // Subscribes through the weak event manager, so the localization source does not keep this
        // entry alive; an empty property name listens to every change.
        PropertyChangedEventManager.AddHandler(Loc.Current, OnLocalizationChanged, string.Empty);
    }

    /// <summary>
    /// The title comes from localization rather than from the exchange model, so the notification
    /// below makes it re-read on a language switch.
    /// </summary>
    public override string Title => Loc.Get("Exchange.AllExchanges");

    private void OnLocalizationChanged(object sender, PropertyChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(Title));
    }
}

/// <summary>
/// Exchange model for the "all exchanges" entry; it reports trading as disabled.
/// </summary>
internal sealed class DisabledTradingExchange : ExchangeBase
{
    public DisabledTradingExchange()
    {
    }

    public override bool IsTradingEnabled => false;
}
