/*
 * Serves and drives a multi-chart page inside an embedded Chromium browser. The constructor
 * registers a script-bound object and points the browser at this handler's own local HTTP routes.
 * The first request, GET /file/index.html, returns an embedded page template with settings and the
 * serialized layout filled in. The other routes answer per-chart requests for config, symbol info
 * and candle history, and persist removals and interval changes, resolving each chart by id
 * against the view model's Items. The public methods at the end push layout and chart commands
 * back into the page by executing script, while _layoutJson records the layout last sent so
 * HasLayout can compare against it.
 */
using Ixvanix.App.Services.HttpHandlers;
using Ixvanix.App.ViewModels.Markets;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Settings;
using CefSharp;
using CefSharp.Wpf;
using Humanizer;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls.TabsControl;
using EvtaRia.Misc;
using RalroRel.HttpServer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ChartConfig = Ixvanix.Models.Models.Chart.ChartConfig;
using ChartResolution = Ixvanix.Models.Models.ChartResolution;
using File = System.IO.File;

namespace Ixvanix.App.ViewModels.ChartHandlers
{
    /// <summary>
    /// Charts that user create via chart control. Handler set layout, query symbol information etc.
    /// </summary>
    class MultiChartHandler : BaseChartHandler
    {
        private readonly MultiChartDialogViewModel _viewModel;
        private readonly ChromiumWebBrowser _webBrowser;

        /// <summary>
        /// JSON of the layout last handed to the page, written when the index page is built and
        /// again by RefreshLayout. It stays null until one of those runs, so HasLayout is false
        /// before the page is first served.
        /// </summary>
        private string _layoutJson;

        public MultiChartHandler(ChromiumWebBrowser webBrowser, MultiChartDialogViewModel viewModel)
        {
            _webBrowser = webBrowser;
            _viewModel = viewModel;

            SetControl(webBrowser);

            // The check keeps the same name from being registered twice on the browser's
            // repository. The object is registered as async, so script calls into it are
            // asynchronous.
            if (!webBrowser.JavascriptObjectRepository.IsBound("boundAsync"))
            {
                var boundObject = new BrowserBoundObject(this);
                webBrowser.JavascriptObjectRepository.Register("boundAsync", boundObject, isAsync: true);
            }

            // Setting Address after the bound object is registered starts navigation to this
            // handler's own file route, so the first page load is answered by GetFile with the
            // index.html branch.
            webBrowser.Address = $"{HttpServer.Url}/{HttpRequestHandlerId}/file/index.html";
        }

        public string ServiceUrl => $"{HttpServer.Url}/{HttpRequestHandlerId}";
        public override string DialogId => _viewModel.DialogId;

        public override void OnOpenAddChartDialog()
        {
            GuiUtils.Invoke(() =>
            {
                _viewModel.AddChartCommand.Execute(null);
            }, true);
        }

        [HttpMethod("POST", "/{chartId}/go-to-trading")]
        public async Task GoToTrading(HttpRequestArgs args)
        {
            // If the chart id is unknown or the item has no market, the request ends without
            // writing a response.
            var item = GetItem(args);
            if (item?.Market == null)
            {
                return;
            }

            try
            {
                var marketVm = await MarketsVm.FindMarketAsync(item.Market.ExchangeId, item.Market.Id);
                TabsControlManager.Instance.Open(new TradingPageViewModel(marketVm, item).BuildUp(false), null, true);
            }
            catch (Exception ex)
            {
                // A failure to find the market or open the tab is only logged; the request still
                // completes normally.
                Logger.LogError(ex, "screeners handler open market");
            }

            await Task.CompletedTask;
        }

        [HttpMethod("GET", "/file/*")]
        public async Task GetFile(HttpRequestArgs args)
        {
            try
            {
                // For example, the path "/file/js/app.js" becomes "js/app.js" and then
                // "js\app.js", which is combined with the installation directory.
                var fileRelativePath = args.Request.Path.Substring("/file/".Length);
                fileRelativePath = fileRelativePath.Replace('/', '\\');
                var filePath = Path.Combine(Configuration["InstallationDir"], fileRelativePath);

                Stream stream;
                // Any path ending in index.html is built from the embedded resource and not read
                // from disk, whatever folder precedes it. Each placeholder in the template is
                // replaced by plain string substitution.
                if (fileRelativePath.EndsWith("index.html"))
                {
                    var commonSettings = SettingService.GetSettings<SettingsCommon>();
                    var settingsCharts = SettingService.GetSettings<SettingsCharts>();

                    var htmlContent = ContentHelper.GetManifestResourceContent("Ixvanix.App.Resources.Pages.multichart.html", null);
                    htmlContent = htmlContent.Replace("{timezone}", commonSettings.TradingViewTimeZoneId);
                    htmlContent = htmlContent.Replace("{locale}", LocaleProvider.GetCurrentCultureName());
                    htmlContent = htmlContent.Replace("{chart_font_size}", settingsCharts.ChartFontSize.ToString(CultureInfo.InvariantCulture));
                    htmlContent = htmlContent.Replace("{show_study_last_value}", settingsCharts.ShowIndicatorValuesOnScale ? "true" : "false");
                    htmlContent = htmlContent.Replace("{service_url}", $"{HttpServer.Url}/{HttpRequestHandlerId}");
                    htmlContent = htmlContent.Replace("{theme}", AppSkin.Current.IsLight ? "Light" : "Dark");
                    htmlContent = htmlContent.Replace("{focusMode}", _viewModel.IsFocusMode ? "true" : "false");
                    htmlContent = htmlContent.Replace("{showTopToolbarInFocusMode}", settingsCharts.ShowTopToolbarInFocusMode ? "true" : "false");
                    // This flag is read from a static member of SettingsCharts and not from the
                    // loaded settings instance, then lowercased to "true" or "false".
                    htmlContent = htmlContent.Replace("{preserve_template_style}", SettingsCharts.PreserveTemplateStyleOnInitialLoad.ToString().ToLower());

                    // The serialized layout is inserted into the page and also kept in
                    // _layoutJson, so a later HasLayout call can tell whether the page already
                    // shows this layout.
                    _layoutJson = JsonConvert.SerializeObject(_viewModel.Layout);
                    htmlContent = htmlContent.Replace("{layout}", _layoutJson);

                    stream = new MemoryStream(Encoding.UTF8.GetBytes(htmlContent));
                }
                else
                {
                    // Other files are served only if their resolved full path lies inside the
                    // installation directory. For example, "..\secret.txt" resolves outside it, so
                    // the request returns with nothing written.
                    if (!IsInsideDirectory(Configuration["InstallationDir"], filePath))
                    {
                        return;
                    }

                    stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                }

                // The MIME type comes from filePath's extension, so the generated index page is
                // sent as ".html" content.
                var ext = Path.GetExtension(filePath);
                args.Response.Headers.Add(new HttpHeader("Content-Type", MimeTypes.GetMimeType(ext)));
                args.Response.Headers.Add(new HttpHeader("Content-Length", stream.Length.ToString()));
                args.Response.Write(stream);
                stream.Close();

                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                Debug.Write(ex.ToString());
                await Task.CompletedTask;
            }
        }

        private static bool IsInsideDirectory(string baseDir, string path)
        {
            // An empty or null base directory falls back to the current directory. Both paths are
            // made absolute, so ".." segments are resolved before the prefix test.
            var root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // Adding the trailing separator stops a sibling such as "C:\AppData" from matching
                // the root "C:\App". The comparison ignores case.
                root += Path.DirectorySeparatorChar;
            }

            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private class MultiChartItemResponse
        {
            public string id { get; set; }
            public string serviceUrl { get; set; }
            public string interval { get; set; }
            public string symbol { get; set; }
            public string default_studies_template { get; set; }
            public string saved_chart { get; set; }
        }

        [HttpMethod("GET", "/get")]
        public async Task GetItems(HttpRequestArgs args)
        {
            // With no items loaded, nothing is written to the response.
            if (_viewModel.Items == null)
            {
                await Task.CompletedTask;
                return;
            }

            var items = _viewModel.Items?.Select(ItemToResponse).ToList();

            args.WriteObject(items);
        }

        [HttpMethod("GET", "/get-item")]
        public async Task GetChart(HttpRequestArgs args)
        {
            if (_viewModel.Items == null)
            {
                await Task.CompletedTask;
                return;
            }

            // Here the chart id comes from the query string, while the "/{chartId}/..." routes
            // take it from the path through GetItem.
            var chartId = args.Request.QueryVariables["chartId"];

            var item = _viewModel.Items?.FirstOrDefault(x => x.Id == chartId);

            if (item == null)
            {
                return;
            }

            args.WriteObject(ItemToResponse(item));
        }

        private MultiChartItemResponse ItemToResponse(MultiChartItem item)
        {
            // A saved chart takes precedence over the default studies template. When the item has
            // content, the template is sent as "" so only saved_chart is applied.
            var template = GetDefaultTemplates();

            var content = item.Content;
            if (!string.IsNullOrEmpty(content))
            {
                template = "";
            }

            return new MultiChartItemResponse
            {
                id = item.Id,
                serviceUrl = $"{HttpServer.Url}/{HttpRequestHandlerId}/{item.Id}",
                interval = item.Resolution ?? "1",
                symbol = item.Market?.BaseSymbol ?? "",
                default_studies_template = template ?? "",
                saved_chart = content ?? "",
            };
        }

        [HttpMethod("GET", "/{chartId}/config")]
        public async Task GetConfig(HttpRequestArgs args)
        {
            var item = GetItem(args);
            if (item == null)
            {
                return;
            }

            // Resolutions are fetched for the item's exchange and sent as strings, with search
            // always enabled.
            var resolutions = await ChartRequestsService.GetResolutions(item.ExchangeId);

            var config = new ChartConfig
            {
                SupportedResolutions = resolutions.Select(x => x.ToString()).ToList(),
                SupportsSearch = true,
            };

            var response = ContentHelper.ToJson(config);
            args.Response.WriteString(response, "application/json");
        }

        [HttpMethod("GET", "/{chartId}/symbols")]
        public async Task GetSymbolInfo(HttpRequestArgs args)
        {
            var item = GetItem(args);
            if (item?.Market != null)
            {
                var symbolInfo = await base.GetSymbolInfo(item.Market);
                args.WriteObject(symbolInfo);
            }
        }

        [HttpMethod("GET", "/{chartId}/history")]
        public async Task Bars(HttpRequestArgs args)
        {
            var item = GetItem(args);
            if (item?.Market == null)
            {
                return;
            }

            // from and to go through long.Parse, so a missing or non-numeric value throws. The
            // resolution string is passed on unchanged to the cached candle lookup.
            var from = long.Parse(args.Request.QueryVariables["from"]);
            var to = long.Parse(args.Request.QueryVariables["to"]);
            var resolution = args.Request.QueryVariables["resolution"];

            var candles = await GetCandlesWithCache(item.Market, from, to, resolution);
            var barsData = candles.ToBarsData();

            args.WriteObject(barsData);
        }

        [HttpMethod("POST", "/{chartId}/remove")]
        public async Task Remove(HttpRequestArgs args)
        {
            var item = GetItem(args);
            if (item == null)
            {
                // An unknown chart id still gets an empty JSON object, so the caller always
                // receives a JSON body.
                args.Response.WriteString("{}", "application/json");
                return;
            }

            // The candle subscription for the chart's current resolution is released before the
            // chart is removed through MultiChartsRequests. A chart without a resolution has no
            // subscription to release.
            if (!string.IsNullOrEmpty(item.Resolution))
            {
                EnsureUnsubscribedFromCandles(item.Market, item.Resolution);
            }

            await MultiChartsRequests.Remove(item.Id);
            args.Response.WriteString("{}", "application/json");
        }

        [HttpMethod("POST", "/{chartId}/update-interval")]
        public async Task UpdateInterval(HttpRequestArgs args)
        {
            var item = GetItem(args);
            if (item == null)
            {
                args.Response.WriteString("{}", "application/json");
                return;
            }

            var interval = args.Request.QueryVariables["interval"];

            // The old subscription is dropped only when the interval actually changes; posting the
            // same interval keeps it. The in-memory Resolution is updated before the change is
            // persisted.
            if (!string.IsNullOrEmpty(item.Resolution) && item.Resolution != interval)
            {
                EnsureUnsubscribedFromCandles(item.Market, item.Resolution);
            }

            item.Resolution = interval;

            await MultiChartsRequests.UpdateInterval(item.Id, interval);

            args.Response.WriteString("{}", "application/json");
        }

        private MultiChartItem GetItem(HttpRequestArgs args)
        {
            if (_viewModel.Items == null)
            {
                return null;
            }

            // A path such as "/abc/history" splits into "", "abc" and "history", so index 1 is the
            // chart id.
            var chartId = args.Request.Path.Split('/')[1];
            return _viewModel.Items.FirstOrDefault(x => x.Id == chartId);
        }

        public bool HasLayout(Ixvanix.Models.Models.Chart.ChartLayout layout)
        {
            // Layouts are compared by their serialized JSON strings, so equal objects must
            // serialize identically, including property order.
            var json = JsonConvert.SerializeObject(layout);
            return _layoutJson == json;
        }

        public void RefreshLayout(Ixvanix.Models.Models.Chart.ChartLayout layout)
        {
            _layoutJson = JsonConvert.SerializeObject(layout);
            // The layout JSON is embedded directly as a script object literal argument, and
            // _layoutJson is updated first so HasLayout reflects the new layout.
            _webBrowser.ExecuteScript($"refreshLayout({_layoutJson});");
        }

        public void AddChart(string chartId)
        {
            // The chart id is placed inside single quotes in the generated script call.
            _webBrowser.ExecuteScript($"AddNewChart('{chartId}');");
        }

        public void Reload()
        {
            // Reload does nothing once the browser has been disposed.
            if (_webBrowser.IsDisposed)
            {
                return;
            }

            _webBrowser.Reload();
        }

        public void RemoveChart(string chartId)
        {
            _webBrowser.ExecuteScript($"removeChart('{chartId}');");
        }

        public void ReloadChart(string chartId)
        {
            _webBrowser.ExecuteScript($"reloadChartV2('{chartId}');");
        }
    }
}
