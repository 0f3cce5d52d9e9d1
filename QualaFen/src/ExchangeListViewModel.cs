/*
 * Keeps an observable, sorted list of exchange view models in step with the exchange request
 * service. LoadAsync rebuilds the list from GetExchanges, wrapping each model together with its
 * props, and then subscribes to added, removed and updated triggers. Those trigger handlers fetch
 * fresh data and change the same collection. Every change to the collection goes through
 * GuiUtils.Invoke. Removal and rename are passed on to the service, and rename also sets the
 * item's title directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Ixvanix.App.ViewModels.Exchanges;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Requests.Notifications.Exchanges;
using Ixvanix.Requests.Requests;
using Microsoft.Extensions.Logging;
using EvtaRia.Misc;

internal sealed class ExchangeListViewModel : TriggerViewModelBase, IExchangeList, IDisposable
{
    private readonly IExchangeRequestsService _exchangeRequests;
    private readonly ITriggerService _triggerService;
    private readonly ObservableCollection<ExchangeViewModel> _items = new();
    private readonly ICollectionView _view;
    public ICollectionView View => _view;
    public ObservableCollection<ExchangeViewModel> Items => _items;

    public ExchangeListViewModel(IExchangeRequestsService exchangeRequests, ITriggerService triggerService, ILogger<ExchangeListViewModel> logger) : base(triggerService, logger)
    {
        _exchangeRequests = exchangeRequests;
        _triggerService = triggerService;
        // The default view wraps Items, so the UI sees the sort below and not the order in which
        // items were inserted.
        _view = CollectionViewSource.GetDefaultView(Items);
        // Sorting by DateAdded means items added later by triggers still appear in date order, not
        // at the end.
        View.SortDescriptions.Add(new SortDescription("DateAdded", ListSortDirection.Ascending));
    }

    /// <summary>
    /// Builds each view model one at a time, so a view model's props are fetched before it is
    /// added. Triggers are subscribed only after the whole list is built.
    /// </summary>
    public async Task LoadAsync(bool addAllExchangesEntry = false)
    {
        GuiUtils.Invoke(_items.Clear);
        if (addAllExchangesEntry)
        {
            GuiUtils.Invoke(AddAllExchangesEntry);
        }

        List<ExchangeBase> exchanges = await _exchangeRequests.GetExchanges();
        foreach (ExchangeBase exchange in exchanges)
        {
            ExchangeViewModel vm = await CreateExchangeViewModelAsync(exchange);
            GuiUtils.Invoke(() =>
            {
                _items.Add(vm);
                vm.SubscribeTriggers();
            });
        }

        // Each handler looks exchanges up by Id, so it relies on the items loaded above.
        await _triggerService.Subscribe<ExchangeAdded>(this, _onExchangeAdded);
        await _triggerService.Subscribe<ExchangeRemoved>(this, _onExchangeRemoved);
        await _triggerService.Subscribe<ExchangeUpdated>(this, _onExchangeUpdated);
    }

    /// <summary>
    /// This is async void, so nothing can await it. The catch is the only place its failures are
    /// seen, and it logs them.
    /// </summary>
    private async void _onExchangeAdded(ExchangeAdded e)
    {
        try
        {
            ExchangeBase? exchange = await _exchangeRequests.Get(e.ExchangeId);
            if (exchange is not null)
            {
                ExchangeViewModel vm = await CreateExchangeViewModelAsync(exchange);
                GuiUtils.Invoke(() =>
                {
                    _items.Add(vm);
                    vm.SubscribeTriggers();
                });
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Exchanges vm exchange added", []);
        }
    }

    /// <summary>
    /// The lookup and the removal run in one GuiUtils.Invoke call. An unknown Id does nothing.
    /// </summary>
    private void _onExchangeRemoved(ExchangeRemoved e)
    {
        try
        {
            GuiUtils.Invoke(() =>
            {
                ExchangeViewModel? vm = _items.FirstOrDefault(x => x.Id == e.ExchangeId);
                if (vm is not null)
                {
                    _items.Remove(vm);
                }
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Exchanges vm exchange removed", []);
        }
    }

    /// <summary>
    /// Fetches the current model again rather than using the event data. If the fetch returns null
    /// or no item has that Id, nothing changes.
    /// </summary>
    private async void _onExchangeUpdated(ExchangeUpdated e)
    {
        try
        {
            ExchangeBase? value = await _exchangeRequests.Get(e.ExchangeId);
            if (value is not null)
            {
                GuiUtils.Invoke(() =>
                {
                    ExchangeViewModel? exchange = _items?.FirstOrDefault(x => x.Id == value.Id);
                    if (exchange is not null)
                    {
                        exchange.UpdateModel(value);
                    }
                });
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Exchanges vm exchange updated", []);
        }
    }

    private void AddAllExchangesEntry()
    {
        _items.Add(new AllExchangesViewModel().BuildUp());
    }

    /// <summary>
    /// Sets Props from GetProps before the view model is returned, so it is complete when added.
    /// </summary>
    private async Task<ExchangeViewModel> CreateExchangeViewModelAsync(ExchangeBase model)
    {
        ExchangeViewModel vm = new(model);
        vm.Props = await _exchangeRequests.GetProps(vm.Id);
        return vm;
    }

    /// <summary>
    /// Only asks the service to remove the exchange. This class takes the item out of Items only in
    /// _onExchangeRemoved.
    /// </summary>
    public Task RemoveExchangeAsync(ExchangeViewModel exchange) => _exchangeRequests.Remove(exchange.Model);

    /// <summary>
    /// The title is updated only after Rename succeeds, so a failed rename leaves the old title.
    /// </summary>
    public async Task RenameExchangeAsync(ExchangeViewModel exchange, string name)
    {
        await _exchangeRequests.Rename(exchange.Model.Id, name);
        exchange.UpdateTitle(name);
    }
}
