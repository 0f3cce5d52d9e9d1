/*
 * Bridges the multi-chart workspace page to its dialog view model. The page is rendered from a
 * config built from the view model's current layout and focus flag, and the serialized layout is
 * kept so a later layout can be compared against it. C# pushes changes to the page through named
 * script calls. The page reaches back through small POST endpoints that remove a cell, open a
 * cell's market in a trading tab, or open the add-chart dialog. Each cell's state and resolution
 * are saved through the multi-chart requests, tagged with this dialog's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using CefSharp;
using CefSharp.Wpf;
using Microsoft.Extensions.Logging;
using EvtaRia.Misc;
using RalroRel.HttpServer;
using Newtonsoft.Json;

namespace Ixvanix.App.ViewModels.ChartHandlers
{
    /// <summary>
    /// Page-level C# bridge for the KLine Charts workspace: serves the workspace grid
    /// page and its HTTP API.
    /// </summary>
    internal class KLineWorkspaceHandler : KLineChartHandlerBase
    {
        private readonly MultiChartDialogViewModel _viewModel;

        /// <summary>The layout JSON the page was last rendered with.</summary>
        private string? _layoutJson;

        /// <summary>
        /// The page address is set only after the browser has been attached to this handler.
        /// </summary>
        public KLineWorkspaceHandler(ChromiumWebBrowser browser, MultiChartDialogViewModel viewModel)
        {
            _viewModel = viewModel;

            AttachBrowser(browser);
            browser.Address = PageUrl("workspace.html");
        }

        public override string DialogId => _viewModel.DialogId;

        /// <summary>
        /// ToList takes a snapshot of the view model's items, so the caller gets a stable list; a
        /// null collection yields an empty array.
        /// </summary>
        protected override IReadOnlyList<MultiChartItem> Items =>
            (IReadOnlyList<MultiChartItem>?)_viewModel.Items?.ToList() ?? Array.Empty<MultiChartItem>();

        protected override string Mode => "workspace";

        /// <summary>
        /// Records the serialized layout at render time, which HasLayout and RefreshLayout later
        /// rely on.
        /// </summary>
        protected override void FillConfig(KcConfig config)
        {
            _layoutJson = JsonConvert.SerializeObject(_viewModel.Layout);
            config.layout = _viewModel.Layout;
            config.focusMode = _viewModel.IsFocusMode;
        }

        protected override Task PersistState(MultiChartItem item, string state)
        {
            return MultiChartsRequests.UpdateChartState(item.Id, state, DialogId);
        }

        protected override Task PersistResolution(MultiChartItem item, string resolution)
        {
            return MultiChartsRequests.UpdateInterval(item.Id, resolution);
        }

        /// <inheritdoc />
        public override void OnOpenAddChartDialog()
        {
            GuiUtils.Invoke(() => _viewModel.AddChartCommand.Execute(null), true);
        }

        /// <summary>True when the workspace page is rendered for this exact layout.</summary>
        public bool HasLayout(ChartLayout layout)
        {
            // Compares serialized JSON, so two equal layouts match even when they are different
            // instances.
            return _layoutJson == JsonConvert.SerializeObject(layout);
        }

        /// <summary>Re-renders the grid with a new layout size.</summary>
        public void RefreshLayout(ChartLayout layout)
        {
            // The cached JSON is updated before the page call, so HasLayout reflects the new
            // layout right away.
            _layoutJson = JsonConvert.SerializeObject(layout);
            Call("setLayout", _layoutJson);
        }

        public void AddChart(string chartId)
        {
            // The id is serialized to a quoted JSON string so the script receives it as a string
            // literal.
            Call("addChart", JsonConvert.SerializeObject(chartId));
        }

        public void RemoveChart(string chartId)
        {
            Call("removeChart", JsonConvert.SerializeObject(chartId));
        }

        public void ReloadChart(string chartId)
        {
            Call("reloadChart", JsonConvert.SerializeObject(chartId));
        }

        public void FocusModeChanged(bool enabled)
        {
            // Passed as a bare JavaScript boolean literal rather than as a JSON-serialized string.
            Call("setFocusMode", enabled ? "true" : "false");
        }

        /// <summary>Clears the drawings of every cell.</summary>
        public void RemoveAllDrawings()
        {
            Call("removeAllDrawings", "");
        }

        /// <summary>Reloads the workspace page from scratch.</summary>
        public void Reload()
        {
            // Skipped once the browser is disposed, so a late call does nothing.
            if (!WebBrowser.IsDisposed)
                WebBrowser.Reload();
        }

        [HttpMethod("POST", "/api/remove")]
        public async Task Remove(HttpRequestArgs args)
        {
            // An unknown id gives null; nothing is removed, but the page still gets an empty JSON
            // reply.
            var item = FindItem(args.Request.QueryVariables["id"]);
            if (item != null)
            {
                await MultiChartsRequests.Remove(item.Id);
                // The candle subscription is released only after the server-side removal has
                // finished.
                ReleaseCandlesIfUnused(item.Market, item.Resolution, item.Id);
            }
            args.Response.WriteString("{}", "application/json");
        }

        [HttpMethod("POST", "/api/open")]
        public async Task OpenInTab(HttpRequestArgs args)
        {
            var item = FindItem(args.Request.QueryVariables["id"]);
            // The reply is written before the market lookup is awaited, so the page's request
            // completes even if the lookup fails.
            args.Response.WriteString("{}", "application/json");
            if (item?.Market == null) return;

            try
            {
                var market = await MarketsVm.FindMarketAsync(item.Market.ExchangeId, item.Market.Id);

                // The main window view model is resolved and the trading dialog is added on the UI
                // thread; errors are logged and not rethrown.
                GuiUtils.Invoke(() =>
                {
                    Factory.CreateAndGet(typeof(IMainWindowViewModel), delegate (object obj)
                    {
                        if (obj is IMainWindowViewModel main)
                            main.AddNewTradingDialog(market);
                    });
                }, true);
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Chart page: open chart in a tab");
            }
        }

        [HttpMethod("POST", "/api/add-chart")]
        public Task AddChartDialog(HttpRequestArgs args)
        {
            // Runs synchronously, so a completed task is returned.
            OnOpenAddChartDialog();
            args.Response.WriteString("{}", "application/json");
            return Task.CompletedTask;
        }
    }
}
