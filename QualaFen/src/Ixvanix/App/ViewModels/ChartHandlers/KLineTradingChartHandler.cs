using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.App.ViewModels.Markets;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Requests.Notifications.MultiCharts;
using CefSharp;
using CefSharp.Wpf;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Ixvanix.App.ViewModels.ChartHandlers
{
    /// <summary>
    /// KLine chart bridge for a trading-dialog tab. Shows one market when opened on its own,
    /// or the dialog's workspace cell when that cell holds the same market.
    /// </summary>
    internal class KLineTradingChartHandler : KLineChartHandlerBase
    {
        private readonly TradingViewDialogViewModel _viewModel;

        private MultiChartItem? _item;

        private bool _isWorkspaceCell;

        public KLineTradingChartHandler(TradingViewDialogViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// Resolves a market's per-chart state and opening resolution.
        /// </summary>
        public IMarketProvider? MarketPropsService { get; set; }

        public override string DialogId => _viewModel.DialogId;

        /// <summary>
        /// At most one item, the displayed market or cell; empty until SetMarket has run.
        /// </summary>
        protected override IReadOnlyList<MultiChartItem> Items =>
            _item == null ? Array.Empty<MultiChartItem>() : new[] {_item};

        protected override string Mode => "single";

        /// <inheritdoc />
        public override void Init()
        {
            base.Init();

            // Keep the cell in step with per-chart state changes saved by another window.
            TriggerService.Subscribe<MultiChartItemUpdated>(this, OnMultiChartItemUpdated);
        }

        public void SetBrowser(ChromiumWebBrowser browser)
        {
            AttachBrowser(browser);
        }

        /// <summary>
        /// Sets the displayed market: its workspace cell when it has one, otherwise the
        /// market itself with its own chart resolution and state.
        /// </summary>
        public async void SetMarket(MarketViewModel market)
        {
            try
            {
                var previousItem = _item;

                // A dialog's workspace cell is reused only when it holds the same market;
                // otherwise a standalone item is built, so edits persist per market rather than to
                // the cell.
                var item = _viewModel.MultiChartItem;
                if (item?.Market?.Id == market.Id)
                {
                    _item = item;
                    _isWorkspaceCell = true;
                }
                else
                {
                    // MarketPropsService must be set before SetMarket for a market without a
                    // matching cell, or this throws and is only logged.
                    var props = await MarketPropsService!.GetMarketAsync(market.Id);
                    var resolutions = await ChartRequestsService.GetResolutions(market.Model.ExchangeId);
                    _item = new MultiChartItem
                    {
                        Id = "market-" + market.Id,
                        MarketId = market.Id,
                        ExchangeId = market.Model.ExchangeId,
                        Market = market.Model,
                        Resolution = string.IsNullOrEmpty(props?.ChartResolution)
                            ? resolutions.FirstOrDefault()?.Resolution
                            : props!.ChartResolution,
                        ChartState = props?.ChartState
                    };
                    _isWorkspaceCell = false;
                }

                // Drop the previous candle subscription when the market or resolution changed.
                if (previousItem?.Market != null &&
                    (previousItem.Market.Id != _item.Market?.Id || previousItem.Resolution != _item.Resolution))
                {
                    EnsureUnsubscribedFromCandles(previousItem.Market, previousItem.Resolution);
                }

                // A browser that is not yet attached or already disposed is skipped; the new item
                // is still kept and shown once the page loads.
                if (WebBrowser is { IsDisposed: false } wb)
                {
                    // An empty address means the page was never loaded, so it is loaded once;
                    // afterwards a reload picks up the new item.
                    if (string.IsNullOrEmpty(wb.Address))
                        wb.LoadUrl(PageUrl("workspace.html"));
                    else
                        wb.Reload();
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Trading chart: set market");
            }
        }

        /// <summary>
        /// Standalone markets save state through the market service, workspace cells through the
        /// multi-chart requests tagged with this dialog id.
        /// </summary>
        protected override Task PersistState(MultiChartItem item, string state)
        {
            if (!_isWorkspaceCell)
                return MarketPropsService!.SetChartStateAsync(item.Market.Id, state);
            return MultiChartsRequests.UpdateChartState(item.Id, state, DialogId);
        }

        protected override Task PersistResolution(MultiChartItem item, string resolution)
        {
            if (!_isWorkspaceCell)
                return MarketPropsService!.SetChartResolutionAsync(item.Market.Id, resolution);
            return MultiChartsRequests.UpdateInterval(item.Id, resolution);
        }

        /// <summary>
        /// Another window changed this cell's per-chart state — reload it.
        /// </summary>
        private void OnMultiChartItemUpdated(MultiChartItemUpdated obj)
        {
            var item = _item;
            // Ignores updates for other cells, updates while showing a standalone market, and
            // updates this dialog sent itself, which would otherwise reload the chart it just
            // saved.
            if (!_isWorkspaceCell || item == null || obj.Item?.Id != item.Id || obj.SenderId == DialogId)
                return;

            item.ChartState = obj.Item.ChartState;
            Call("reloadChart", JsonConvert.SerializeObject(item.Id));
        }

    }
}
