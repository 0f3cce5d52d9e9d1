/*
 * Keeps an observable list of alert view models for binding, filled from the alert request service
 * and kept current by alert created, removed and updated events. RefreshAsync and SearchAsync set
 * the `_marketId` filter and call LoadAlertsAsync, which subscribes the three event handlers,
 * fetches alerts, clears Items and adds one view model per alert that _CreateItem can build. The
 * handlers read the same `_marketId` and change Items through GuiUtils.Invoke. Remove, reactivate
 * and clear commands only send requests and never edit Items themselves.
 */
using Ixvanix.Common;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Models.Models.AssetInfo;
using Ixvanix.Requests;
using Ixvanix.Requests.Notifications.Alerts;
using Ixvanix.Requests.Requests;
using Microsoft.Extensions.Logging;
using EvtaRia.Misc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;

internal sealed class AlertListViewModel : TriggerViewModelBase, IItemsPanel, IDisposable
{
    private readonly IAlertRequestsService _alertRequestsService;
    private readonly IExchangeRequestsService _exchangeRequestsService;
    private readonly IMarketRequestsService _marketRequestsService;
    private readonly ICoinInfoRequestsService _coinInfoRequestsService;
    private readonly ITriggerService _triggerService;

    private string _marketId;

    private readonly object collectionLock = new object();
    private readonly ICollectionView collectionView;

    public AlertListViewModel(
        IAlertRequestsService alertRequestsService,
        IExchangeRequestsService exchangeRequestsService,
        IMarketRequestsService marketRequestsService,
        ICoinInfoRequestsService coinInfoRequestsService,
        ILogger<AlertListViewModel> logger,
        ITriggerService triggerService) : base(triggerService, logger)
    {
        _alertRequestsService = alertRequestsService;
        _exchangeRequestsService = exchangeRequestsService;
        _marketRequestsService = marketRequestsService;
        _coinInfoRequestsService = coinInfoRequestsService;

        _triggerService = triggerService;
        Items = new ObservableCollection<AlertViewModelBase>();
        // Registers collectionLock with WPF so bindings can read Items while it is changed from
        // other threads.
        BindingOperations.EnableCollectionSynchronization(Items, collectionLock);
        collectionView = CollectionViewSource.GetDefaultView(Items);
    }

    #region commands

    public Task RefreshAsync()
    {
        // A null filter makes AlertCreated accept new alerts from every market.
        _marketId = null;
        return LoadAlertsAsync(null);
    }

    public Task SearchAsync(string marketId)
    {
        // Stored so later AlertCreated events add only alerts of this market; a null or empty id
        // behaves like RefreshAsync.
        _marketId = marketId;
        return LoadAlertsAsync(marketId);
    }

    public async Task RemoveAsync(AlertViewModelBase item)
    {
        await _alertRequestsService.Remove(item.Model.Id);
    }

    public async Task ReactivateAsync(AlertViewModelBase item)
    {
        await _alertRequestsService.Reactivate(item.Model.Id);
    }

    public async Task ClearAsync()
    {
        // Iterates a snapshot, because Items can change between the awaited removals.
        var itemsCopy = Items.ToList();
        foreach (var alert in itemsCopy)
        {
            await _alertRequestsService.Remove(alert.Model.Id);
        }
    }

    public async Task ClearTriggeredAsync()
    {
        await _alertRequestsService.ClearTriggered();
    }

    #endregion

    #region privats

    /// <summary>
    /// Returns null when the alert no longer exists or _CreateItem cannot build a view model for
    /// it.
    /// </summary>
    private async Task<AlertViewModelBase> _CreateItem(string alertId)
    {
        var alert = await _alertRequestsService.Get(alertId);
        if (alert != null)
        {
            return await _CreateItem(alert);
        }

        return null;
    }

    private void AlertRemoved(AlertRemoved @event)
    {
        try
        {
            // Searches a copy of Items rather than the live collection.
            var alert = Items.ToList()
                .FirstOrDefault(x => x.Model.Id == @event.AlertId);

            if (alert != null)
            {
                GuiUtils.Invoke(() => Items.Remove(alert), true);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Alert removed");
        }
    }

    /// <summary>
    /// Async void event handler, so any failure must be caught and logged here; nothing else
    /// observes it.
    /// </summary>
    private async void AlertCreated(AlertCreated @event)
    {
        try
        {
            var item = await _CreateItem(@event.AlertId);
            if (item != null)
            {
                // Example: with `_marketId` "A", an alert on market "B" is fetched but not added;
                // with no filter it is always added.
                if(string.IsNullOrEmpty(_marketId) || _marketId == item.Market.Id)
                {
                    GuiUtils.Invoke(() => Items.Add(item), true);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Alert created");
        }
    }

    private async void AlertUpdated(AlertUpdated @event)
    {
        try
        {
            // Alerts not already in the list are ignored, so the market filter also holds for
            // updates.
            var item = Items.FirstOrDefault(x => x.Model.Id == @event.AlertId);
            if (item != null)
            {
                var alert = await _alertRequestsService.Get(@event.AlertId);
                if (alert != null)
                {
                    // Updates the existing view model in place instead of replacing it in Items.
                    item.UpdateModel(alert);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Alert updated");
        }
    }

    /// <summary>
    /// Picks the view model class from the alert's runtime type. Returns null if the market lookup
    /// gives null or the alert is none of the three handled types. CoinInfo is looked up only for a
    /// built view model, by the market's base symbol.
    /// </summary>
    private async Task<AlertViewModelBase> _CreateItem(
        Alert alert)
    {
        var exchange = await _exchangeRequestsService.Get(alert.ExchangeId);
        var market = await _marketRequestsService.GetMarket(alert.MarketId, alert.ExchangeId);

        AlertViewModelBase viewModel = null;

        if (market != null)
        {
            switch (alert)
            {
                case CrossingAlert c:
                    viewModel = new CrossingAlertItem(c, market, exchange);
                    break;

                case MovingAlert m:
                    viewModel = new MovingAlertViewModel(m, market, exchange);
                    break;

                case TimeIntervalAlert t:
                    viewModel = new TimeIntervalAlertViewModel(t, market, exchange);
                    break;
            }

            if (viewModel != null)
            {
                viewModel.CoinInfo = await _coinInfoRequestsService.GetBasicAssetInfo(viewModel.Market.BaseSymbol);
            }
        }

        return viewModel;
    }

    private async Task LoadAlertsAsync(string marketId)
    {
        // Subscriptions are made before the fetch, so events raised while loading reach the
        // handlers.
        await _triggerService.Subscribe<AlertCreated>(this, AlertCreated);
        await _triggerService.Subscribe<AlertRemoved>(this, AlertRemoved);
        await _triggerService.Subscribe<AlertUpdated>(this, AlertUpdated);

        List<Alert> alerts;
        if (string.IsNullOrEmpty(marketId))
        {
            alerts = await _alertRequestsService.GetAll();
        }
        else
        {
            alerts = await _alertRequestsService.GetAll(marketId);
        }

        // Clearing waits until the fetch finishes, so the old list stays shown during the request.
        GuiUtils.Invoke(Items.Clear, true);

        foreach (var alert in alerts)
        {
            // Items are built and added one at a time, so the list fills gradually; alerts without
            // a view model are skipped.
            var item = await _CreateItem(alert);
            if (item != null)
            {
                GuiUtils.Invoke(() => Items.Add(item), true);
            }
        }
    }

    #endregion

    #region props

    /// <summary>
    /// The default view of Items, which lets bound controls sort or filter without changing Items.
    /// </summary>
    public ICollectionView View => collectionView;

    public ObservableCollection<AlertViewModelBase> Items { get; private set; }

    #endregion
}
