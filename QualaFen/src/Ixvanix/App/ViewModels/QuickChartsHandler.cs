/*
 * Runs the quick-charts page in an embedded Chromium browser and acts as its HTTP back end. The
 * constructor points the browser at the handler's own "/file/index.html" route. GetFile serves
 * that page with settings filled in, and the page then calls back for the chart list, bars,
 * images, styles and actions. Live candle notifications are pushed into the page through
 * JavaScript calls, shifted by the configured time zone offset. A timer thread and the candle
 * callback share a per-ticker last-update map under one lock, which drives forced bar refreshes
 * for charts that have gone quiet.
 */
using Ixvanix.App.ViewModels.ChartHandlers;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Models.Settings;
using CefSharp.Wpf;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls.TabsControl;
using EvtaRia.Misc;
using RalroRel.HttpServer;
using Newtonsoft.Json;
using System;
using QualaFen.Views;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using CandleInfo = Ixvanix.Models.Models.Chart.CandleInfo;

namespace Ixvanix.App.ViewModels
{
    internal class QuickChartsHandler : BaseChartHandler
    {
        private readonly QuickChartsDialogViewModel _quickChartsDialogViewModel;
        private readonly IQuickChartsHost _viewModelService;
        private SettingsCommon _settingsCommon;

        // Tracks last update time per ticker for stale chart detection and refresh
        private readonly Dictionary<string, DateTime> _lastCandleUpdateTime = new Dictionary<string, DateTime>();
        /// <summary>
        /// Guards _lastCandleUpdateTime, which is touched from the timer thread, the candle
        /// notification path and Remove, so every read or write of the map goes through this lock.
        /// </summary>
        private readonly object _updateTimeLock = new object();
        private System.Threading.Timer _refreshCheckTimer;
        /// <summary>
        /// Volatile so the timer callback, on a pool thread, sees the flag that Dispose sets.
        /// </summary>
        private volatile bool _disposed = false;
        private const int REFRESH_CHECK_INTERVAL_MS = 5000; // Check every 5 seconds
        private const int STALE_THRESHOLD_SECONDS = 30;     // Consider chart stale after 30s without update

        public ISettingService SettingsService { get; set; }

        /// <summary>
        /// Loaded from the settings service on first use and cached, so later changes to the common
        /// settings are not seen by this handler.
        /// </summary>
        private SettingsCommon SettingsCommon =>
            _settingsCommon ??= SettingService.GetSettings<SettingsCommon>();

        private double? _timeZoneOffset;
        /// <summary>
        /// Offset in seconds, computed once from the configured time zone id and then cached; an
        /// unknown zone gives 0. For a zone at UTC+2 the value is 7200, and that many seconds are
        /// added to every bar time sent to the page.
        /// </summary>
        private double TimeZoneOffset
        {
            get =>
                _timeZoneOffset ?? (_timeZoneOffset =
                    TimezoneHelper.FindTimezone(SettingsCommon.TradingViewTimeZoneId)?.UtcOffset.TotalSeconds ?? 0d).Value;
        }

        public QuickChartsHandler(
            QuickChartsDialogViewModel quickChartsDialogViewModel,
            IQuickChartsHost viewModelService,
            ChromiumWebBrowser webBrowser)
        {
            _quickChartsDialogViewModel = quickChartsDialogViewModel;
            _viewModelService = viewModelService;

            // The browser control must be set before the address is assigned, because the address
            // points at this handler's own route on the shared HTTP server.
            SetControl(webBrowser);
            webBrowser.Address =
                $"{HttpServer.Url}/{HttpRequestHandlerId}/file/index.html";

            // Start periodic check to refresh stale charts
            _refreshCheckTimer = new System.Threading.Timer(CheckAndRefreshStaleCharts, null,
                REFRESH_CHECK_INTERVAL_MS, REFRESH_CHECK_INTERVAL_MS);
        }

        /// <summary>
        /// Periodically checks if any chart hasn't received updates for an extended period.
        /// If stale, forces a full bar refresh to get latest data including the forming candle.
        /// </summary>
        private void CheckAndRefreshStaleCharts(object state)
        {
            try
            {
                if (_disposed || _viewModelService?.Items == null)
                    return;

                var now = DateTime.UtcNow;
                var staleThreshold = TimeSpan.FromSeconds(STALE_THRESHOLD_SECONDS);

                // Iterates a snapshot so charts added or removed on other threads during the loop
                // do not break the enumeration.
                foreach (var chartVm in _viewModelService.Items.ToList())
                {
                    if (chartVm?.Model?.TickerId == null)
                        continue;

                    bool needsRefresh = false;
                    lock (_updateTimeLock)
                    {
                        // A chart's time is reset only by OnCandleUpdated. After 30 seconds with
                        // no candle, each 5-second check refreshes it again until a candle
                        // arrives.
                        if (_lastCandleUpdateTime.TryGetValue(chartVm.Model.TickerId, out var lastUpdate))
                        {
                            if ((now - lastUpdate) > staleThreshold)
                            {
                                needsRefresh = true;
                            }
                        }
                        else
                        {
                            // No update time recorded - this could be a new chart or we missed the initial load
                            // Record current time so we can detect staleness going forward
                            needsRefresh = true;
                            // A chart seen for the first time is refreshed at once, and its stamp
                            // starts the 30-second clock.
                            _lastCandleUpdateTime[chartVm.Model.TickerId] = now;
                        }
                    }

                    if (needsRefresh)
                    {
                        // Force a full bar refresh to get the latest data
                        var tickerId = chartVm.Model.TickerId;
                        // The ticker id is copied into a local so the queued call does not read
                        // the view model after it may have changed.
                        GuiUtils.Invoke(() => RefreshBars(tickerId), true);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex, "Error in CheckAndRefreshStaleCharts");
            }
        }

        [HttpMethod("GET", "/file/*")]
        public async Task GetFile(HttpRequestArgs args)
        {
            try
            {
                var page = args.Request.Path.Substring(6).Replace('/', '\\'); //page address is  in format /fileId/file/page
                var file = Path.Combine(Configuration["InstallationDir"], page);

                Stream stream;
                // index.html is never read from disk. It comes from an embedded template whose
                // placeholders are replaced with the service URL, quick-chart settings, theme
                // styles and the current skin. Booleans are lower-cased so they form valid
                // JavaScript literals.
                if (page.EndsWith("index.html"))
                {
                    var s = SettingService.GetSettings<SettingsQuickCharts>();

                    var content = Utilities.ReadEmbeddedResource("Ixvanix.App.Resources.Pages.quickcharts.html", null);
                    content = content.Replace("{service_url}", HttpServer.Url + "/" + HttpRequestHandlerId)
                        .Replace("{showVolume}", s.ShowVolume.ToString().ToLower())
                        .Replace("{showArea}", s.FillAreaBelowCandles.ToString().ToLower())
                        .Replace("{showSma}", s.ShowSma.ToString().ToLower())
                        .Replace("{smaLength}", s.SmaLength.ToString())
                        .Replace("{themeDark}", s.DarkThemeStyles)
                        .Replace("{themeLight}", s.LightThemeStyles)
                        .Replace("{theme}", AppSkin.Current.IsLight ? "Light" : "Dark");
                    content = content.Replace("{width}", s.Width.ToString()).Replace("{height}", s.Height.ToString());
                    stream = new MemoryStream(Encoding.UTF8.GetBytes(content));
                }
                else
                {
                    // Any other requested path must resolve inside the installation directory.
                    // Otherwise the request ends with nothing written.
                    if (!IsInsideFolder(Configuration["InstallationDir"], file))
                    {
                        return;
                    }

                    stream = new FileStream(file, FileMode.Open, FileAccess.Read);
                }

                // The content type comes from the requested file's extension, so the generated
                // index.html is sent as HTML.
                var extension = new FileInfo(file).Extension;
                args.Response.Headers.Add(new HttpHeader("Content-Type", MimeTypes.GetMimeByExtension(extension)));
                args.Response.Headers.Add(new HttpHeader("Content-Length", stream.Length.ToString()));

                args.Response.Write(stream);

                stream.Close();
            }
            catch (Exception)
            {
            }
        }

        private static bool IsInsideFolder(string baseDir, string path)
        {
            // The root gets a trailing separator so a sibling folder sharing a prefix does not
            // match. With root "C:\App", "C:\AppData\x" fails, and "C:\App\..\x" resolves to
            // "C:\x" and fails too, while "C:\App\web\a.js" passes. The comparison ignores case.
            var root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }

            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        [HttpMethod("GET", "/tickerImage")]
        public async Task GetImage(HttpRequestArgs args)
        {
            var id = args.Request.QueryVariables["id"];
            var chartViewModel = _viewModelService.Items?.FirstOrDefault(t => t.Model.TickerId == id);

            Stream stream = null;
            var fileName = string.Empty;

            // Uses the coin image already cached in the image temp directory under a filename
            // derived from its URL. FileShare.ReadWrite lets the file be read while another writer
            // still has it open. Any error leaves the stream null.
            try
            {
                if (chartViewModel != null)
                {
                    if (chartViewModel.CoinInfo?.MediumImageUrl != null)
                    {
                        var fn = MiscExtensions.GetSafeFilename(chartViewModel.CoinInfo.MediumImageUrl);
                        var filePath = Path.Combine(AppDirectoriesConfigurationProvider.GetImageTempDirectory(), fn);
                        if (File.Exists(filePath))
                        {
                            stream = new FileStream(filePath, 
                                FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }

            // No chart, no image URL, no cached file or a failed open all fall back to the
            // embedded circle image.
            if (stream == null)
            {
                stream = Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream($"Ixvanix.App.Resources.Images.Other.circle-embedded.png");
                fileName = ".png";
            }

            if (stream != null)
            {
                args.Response.Headers.Add(new HttpHeader("Content-Type", MimeTypes.GetMimeByExtension(fileName)));
                args.Response.Headers.Add(new HttpHeader("Content-Length", stream.Length.ToString()));

                args.Response.Write(stream);

                stream.Close();
            }
        }

        [HttpMethod("GET", "/get")]
        public async Task GetItems(HttpRequestArgs args)
        {
            if (_viewModelService.Items == null)
            {
                return;
            }

            // Price precision p becomes the smallest price step 1/10^p. For example, p = 2 gives
            // 0.01 and p = 0 gives 1. A market without limits sends null for both fields.
            var response = _viewModelService?.Items?.Select(t => new QuickChartItemResponse
            {
                Item = t.Model,
                Resolution = t.Resolution,
                PricePrecision = t.Market?.Limits?.PricePrecision,
                PriceMinMove = t.Market?.Limits?.PricePrecision is int p ? 1m / (decimal)Math.Pow(10, p) : (decimal?)null
            }).ToList();

            // When Items is null the method returns early and writes no response body.
            args.Response.WriteString(Utilities.Serialize(response), "application/json");
        }

        [HttpMethod("GET", "/getStyle")]
        public Task GetStyle(HttpRequestArgs args)
        {
            var settings = SettingService.GetSettings<SettingsQuickCharts>();
            // Any theme value other than "Dark" selects the light styles. Parsing and
            // re-serializing the stored string sends it back as formatted JSON text.
            var responseText = JsonConvert.DeserializeObject(args.Request.QueryVariables["theme"] == 
                                                              "Dark" ? settings.DarkThemeStyles : settings.LightThemeStyles)?.ToString();

            args.Response.WriteString(responseText, "application/json");

            return Task.CompletedTask;
        }

        protected override void OnCandleUpdated(Ixvanix.Requests.Notifications.Candles.CandleUpdated obj)
        {
            // A notification is matched to a chart by market id and resolution. Candles for
            // markets with no open quick chart are ignored.
            var chartViewModel = _viewModelService.Items.FirstOrDefault(t => t.Model.MarketId == obj.Market?.Id && t.Resolution == obj.Resolution);
            if (chartViewModel == null) return;

            // Update last update time for stale detection
            lock (_updateTimeLock)
            {
                // Stamping the time here is what keeps the timer from treating this chart as
                // stale.
                _lastCandleUpdateTime[chartViewModel.Model.TickerId] = DateTime.UtcNow;
            }

            // The time shift is applied to the value returned by Copy rather than to obj.Candle,
            // which is passed on from the notification.
            var candle = obj.Candle.Copy();
            candle.Time += (long)_timeZoneOffset.GetValueOrDefault();

            RefreshBarSingle(chartViewModel.Model.TickerId, candle);
        }

        [HttpMethod("GET", "/bars")]
        public async Task GetBars(HttpRequestArgs args)
        {
            var id = args.Request.QueryVariables["id"];


            var chartViewModel = _viewModelService.Items.FirstOrDefault(t => t.Model.TickerId == id);

            var timestamp = DateUtils.GetTimestampInSeconds();
            // Requests 300 bars ending now. With 60-second bars, timeFrom is 18000 seconds, or
            // five hours, before the current timestamp.
            var timeFrom = timestamp - (chartViewModel.Resolution.GetSingleBarSeconds() * 300);
            var candles = await GetCandlesWithCache(chartViewModel.Market, timeFrom, timestamp, chartViewModel.Resolution);
            var bars = candles.ToBarsData();

            // Only bar times are shifted by the time zone offset, so the page shows local times;
            // prices and volume pass through unchanged.
            bars = new BarsData
            {
                Open = bars.Open,
                Close = bars.Close,
                High = bars.High,
                Low = bars.Low,
                Volume = bars.Volume,
                Status = bars.Status,
                Time = bars.Time.Select(t => t + (long)TimeZoneOffset).ToList()
            };

            BrowserContainer.WriteJson(args, bars);
        }

        [HttpMethod("POST", "/remove")]
        public async Task Remove(HttpRequestArgs args)
        {
            var id = args.Request.QueryVariables["id"];
            var chartViewModel = _viewModelService.Items.FirstOrDefault(t => t.Model.TickerId == id);
            if (chartViewModel != null)
            {
                // The chart is removed before unsubscribing from candles and before dropping its
                // stamp. After that, the stale check no longer finds it in Items and does not
                // re-add an entry.
                await _viewModelService.RemoveChartAsync(chartViewModel);
                EnsureUnsubscribedFromCandles(chartViewModel.Market, chartViewModel.Resolution);

                // Clean up update time tracking
                lock (_updateTimeLock)
                {
                    _lastCandleUpdateTime.Remove(id);
                }
            }
        }

        [HttpMethod("POST", "/add-chart")]
        public async Task AddChart(HttpRequestArgs args)
        {
            var id = args.Request.QueryVariables["id"];
            var chartViewModel = _viewModelService.Items.FirstOrDefault(t => t.Model.TickerId == id);
            if (chartViewModel != null)
            {
                // The "add to multi-chart" dialog opens in the quick-charts overlay, on the UI thread.
                GuiUtils.Invoke(() => _ = _quickChartsDialogViewModel.ShowChartDialog(chartViewModel), true);
            }
        }

        [HttpMethod("POST", "/openFullChart")]
        public async Task OpenFullChart(HttpRequestArgs args)
        {
            var id = args.Request.QueryVariables["id"];
            var chartVm = _viewModelService.Items.FirstOrDefault(x => x.Model.TickerId == id);

            if (chartVm == null) return;

            try
            {
                // Looks up the market view model by exchange and market id, then opens a trading
                // tab for it. Failures are logged, and the page gets no error back.
                var marketVm = await MarketsVm.FindMarketAsync(chartVm.Market.ExchangeId, chartVm.Market.Id);

                TabsControlManager.Instance.Open(new TradingPageViewModel(marketVm, null).BuildUp(false), null, true);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "screeners handler open market");
            }
        }

        public void ResizeCharts(double width, double height)
        {
            // The C# doubles are formatted into the script with the current culture.
            BrowserContainer.ExecuteJsMethod(Browser, $"Resize({width}, {height});");
        }

        public void UpdateSma(bool updateSma, int periods)
        {
            // Boolean arguments are lower-cased so the page receives JavaScript true or false.
            BrowserContainer.ExecuteJsMethod(Browser, $"UpdateSma({updateSma.ToString().ToLower()}, {periods});");
        }

        public void UpdateVolume(bool updateVolume)
        {
            BrowserContainer.ExecuteJsMethod(Browser, $"UpdateVolume({updateVolume.ToString().ToLower()});");
        }

        public void EnableAreaSeries(bool areaSeries)
        {
            BrowserContainer.ExecuteJsMethod(Browser, "UpdateAreaSeries(" + areaSeries.ToString().ToLower() + ");");
        }

        public void UpdateStyling()
        {
            BrowserContainer.ExecuteJsMethod(Browser, "refreshStyle();");
        }

        public void RefreshBars(string tickerId)
        {
            // The ticker id is JSON-serialized so it becomes a quoted, escaped JavaScript string
            // literal. A null id is sent as an empty string.
            BrowserContainer.ExecuteJsMethod(Browser, $"RefreshBars({JsonConvert.SerializeObject(tickerId ?? string.Empty)});");
        }

        public void RefreshBarSingle(string tickerId, CandleInfo candle)
        {
            // Null candle fields are left out of the JSON, so the page sees them as absent rather
            // than null.
            var candleJson = JsonConvert.SerializeObject(candle,
                new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore});
            BrowserContainer.ExecuteJsMethod(Browser, $"RefreshBarSingle({JsonConvert.SerializeObject(tickerId ?? string.Empty)}, {candleJson});");
        }

        public void ForceUpdate()
        {
            // Asks the page to reload its chart list, which it gets again through the "/get"
            // route.
            BrowserContainer.ExecuteJsMethod(Browser, "RefreshItems();");
        }

        public override void Dispose()
        {
            // Mark as disposed first to prevent races with the timer callback
            _disposed = true;

            // Stop the refresh timer
            _refreshCheckTimer?.Dispose();
            // Clearing the field lets the null-conditional dispose above skip the timer on a
            // repeated Dispose call.
            _refreshCheckTimer = null;

            base.Dispose();
        }

        /// <summary>
        /// JSON shape of each entry returned by GetItems. PricePrecision and PriceMinMove are null
        /// when the chart's market has no limits.
        /// </summary>
        private class QuickChartItemResponse
        {
            public QuickChartItem Item { get; set; }
            public string Resolution { get; set; }
            public int? PricePrecision { get; set; }
            public decimal? PriceMinMove { get; set; }
        }
    }
}
