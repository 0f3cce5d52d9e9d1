/*
 * Keeps an observable list of quick-chart view models for one dialog, in step with that dialog's
 * watch list and market candle feeds. AddHandlerAsync loads the list once, registers each market
 * for candle updates and subscribes to the screener add, remove and update triggers. The trigger
 * handlers then add, remove or refresh entries and tell the current handler to redraw. The handler
 * can be swapped or cleared at any time, while the list and subscriptions stay. DialogId should be
 * set before the first load, because it scopes both the initial fetch and which added items are
 * accepted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Ixvanix.App.ViewModels;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Notifications.WatchList;
using Ixvanix.Requests.Requests;
using Microsoft.Extensions.Logging;
using EvtaRia.Misc;

internal sealed class QuickChartsCoordinator : TriggerViewModelBase, IQuickChartsHost, IDisposable
{
    private readonly IWatchListRequestsService _watchListRequestsService;
    private readonly ITriggerService _triggerService;
    private QuickChartsHandler _handler;
    private readonly IMarketRequestsService _marketRequestsService;
    private readonly ICoinInfoRequestsService _coinInfoRequestsService;
    private ObservableCollection<QuickChartsViewModel> _items;
    private string _dialogId;

    public ObservableCollection<QuickChartsViewModel> Items
    {
        get => _items;
        private set => _items = value;
    }

    public string DialogId
    {
        get => _dialogId;
        set => _dialogId = value;
    }

    /// <summary>
    /// Lock object passed to WPF collection synchronization so that bindings on Items can be used
    /// across threads.
    /// </summary>
    private readonly object _locker = new object();

    public QuickChartsCoordinator(IWatchListRequestsService watchListRequestsService,
        ITriggerService triggerService,
        IMarketRequestsService marketRequestsService,
        ICoinInfoRequestsService coinInfoRequestsService,
        ILogger<QuickChartsCoordinator> logger) : base(triggerService, logger)
    {
        _watchListRequestsService = watchListRequestsService;
        _triggerService = triggerService;
        _marketRequestsService = marketRequestsService;
        _coinInfoRequestsService = coinInfoRequestsService;
    }

    /// <summary>
    /// Only the first call with Items still null loads data and subscribes. Later calls just
    /// replace the handler, so subscriptions are made once per instance.
    /// </summary>
    public async Task AddHandlerAsync(QuickChartsHandler handler)
    {
        try
        {
            _handler = handler;

            if (null == Items)
            {
                var all = await _watchListRequestsService.GetAll(DialogId);

                List<QuickChartsViewModel> items = new List<QuickChartsViewModel>();
                foreach (var item in all)
                {
                    Market market = await _marketRequestsService.GetMarket(item.MarketId, item.ExchangeId);
                    // Watch list entries whose market cannot be found are skipped rather than
                    // failing the whole load.
                    if (null == market) continue;

                    QuickChartsViewModel model = await GetQuickChartsViewModel(item, market);
                    items.Add(model);

                    _marketRequestsService.RegisterForCandleUpdates(market, model.Resolution);
                }

                Items = new ObservableCollection<QuickChartsViewModel>(items);

                BindingOperations.EnableCollectionSynchronization(Items, _locker);

                await _triggerService.Subscribe<ScreenerChartItemAdded>(this, ScreenerChartItemAdded);
                await _triggerService.Subscribe<ScreenerChartItemRemoved>(this, ScreenerChartItemRemoved);
                await _triggerService.Subscribe<ScreenerChartItemUpdated>(this, ScreenerChartItemUpdated);

                if (_handler != null)
                {
                    GuiUtils.Invoke(_handler.ForceUpdate, true);
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Load user multi charts");
            // The error is logged and then rethrown, so the caller still sees the failure.
            throw;
        }
    }

    public Task RemoveHandlerAsync(QuickChartsHandler handler)
    {
        _handler = null;
        return Task.CompletedTask;
    }

    /// <summary>
    /// This only asks the watch list service to remove the ticker. Items changes solely in
    /// ScreenerChartItemRemoved.
    /// </summary>
    public Task RemoveChartAsync(QuickChartsViewModel chart)
    {
        return _watchListRequestsService.Remove(chart.Model.TickerId);
    }

    /// <summary>
    /// If the coin info lookup fails, the exception is dropped and the model is returned without
    /// CoinInfo, so one failed lookup does not block the chart.
    /// </summary>
    private async Task<QuickChartsViewModel> GetQuickChartsViewModel(QuickChartItem item, Market market)
    {
        QuickChartsViewModel model = new QuickChartsViewModel(item, market).BuildUp(false);
        try
        {
            model.CoinInfo = await _coinInfoRequestsService.GetBasicAssetInfo(item.BaseSymbol);
        }
        catch (Exception)
        {
        }

        return model;
    }

    /// <summary>
    /// Async void trigger callback: every exception is logged here because no caller awaits it.
    /// Items from other dialogs are ignored.
    /// </summary>
    private async void ScreenerChartItemAdded(ScreenerChartItemAdded e)
    {
        try
        {
            if (e.OwnerDialogId == DialogId)
            {
                var it = await _watchListRequestsService.Get(e.MarketId, e.TickerId);

                var market = await _marketRequestsService.GetMarket(it.MarketId, it.ExchangeId);
                var model = await GetQuickChartsViewModel(it, market);
                _marketRequestsService.RegisterForCandleUpdates(market, model.Resolution);
                GuiUtils.Invoke(() =>
                {
                    // The collection is created if the initial load has not built it yet.
                    Items ??= new ObservableCollection<QuickChartsViewModel>();
                    Items.Add(model);
                }, true);

                ForceHandlerUpdate();
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "User ticker added");
        }
    }

    /// <summary>
    /// Entries are matched by TickerId, and the candle feed is unregistered with the same market
    /// and resolution that were used to register it.
    /// </summary>
    private async void ScreenerChartItemRemoved(ScreenerChartItemRemoved e)
    {
        try
        {
            var it = Items.FirstOrDefault(x => x.Model.TickerId == e.TickerId);

            if (null != it)
            {
                await _marketRequestsService.UnRegisterFromCandleUpdates(it.Market, it.Resolution);
                GuiUtils.Invoke(() => Items.Remove(it), true);
                ForceHandlerUpdate();
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "User ticker removed");
        }
    }

    private async void ScreenerChartItemUpdated(ScreenerChartItemUpdated e)
    {
        try
        {
            // Several charts can share one market, so every match is updated. The ToList snapshot
            // keeps the awaits below from enumerating Items while it may change.
            var it = Items
                .Where(x => x.Model.MarketId == e.MarketId)
                .ToList();

            foreach (var quickChartsViewModel in it)
            {
                await quickChartsViewModel.Update(e);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "User ticker updated");
        }
    }

    /// <summary>
    /// Does nothing when no handler is attached, for example after RemoveHandlerAsync.
    /// </summary>
    private void ForceHandlerUpdate()
    {
        _handler?.ForceUpdate();
    }
}
