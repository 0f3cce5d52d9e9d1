/*
 * Hosts a candlestick chart page in an embedded Chromium browser and answers the local HTTP
 * requests that page makes. The page loads its static files and a workspace through the GET
 * handlers. The workspace holds configuration plus one chart per item supplied by the derived
 * class. The page then fetches candle history and posts back chart state, resolution changes,
 * indicator templates, log lines and screenshots. Live candle updates are buffered by key and
 * flushed every 250 ms by a timer as one JavaScript call on the page's main frame. Theme changes
 * are pushed to the page directly, language and time zone changes reload it, and nothing reaches
 * the page until a derived class calls AttachBrowser.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RalroRel.HttpServer;
using Ixvanix.App;
using Ixvanix.App.Services;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Requests.Notifications.Candles;
using System;
using QualaFen.Views;
using System.IO;
using System.Threading.Tasks;
using Ixvanix.Common.Extensions;
using Ixvanix.Common.Localization;
using Ixvanix.Common.SDK;
using Ixvanix.Common.Models;
using Ixvanix.Models.Models;
using Microsoft.Extensions.Logging;
using CefSharp.Wpf;
using System.ComponentModel;
using Ixvanix.Models.Settings;
using System.Windows.Media.Imaging;
using Ixvanix.Common;
using CefSharp;
using EvtaRia.Misc;

namespace Ixvanix.App.ViewModels.ChartHandlers
{
    internal abstract class KLineChartHandlerBase : BaseChartHandler
    {
        /// <summary>
        /// With this period the page gets at most four pushBars calls per second, however many
        /// candle updates arrive in between.
        /// </summary>
        static readonly TimeSpan PushInterval = TimeSpan.FromMilliseconds(250);

        /// <summary>
        /// Runs from construction until Dispose, firing on a thread-pool thread, so PushPendingBars
        /// never runs on the UI thread.
        /// </summary>
        readonly System.Threading.Timer _pushTimer;

        /// <summary>
        /// Keyed by market id, resolution and bar time, e.g. "m1_60_1200", so a later update of the
        /// same bar overwrites the earlier one and only its latest values are pushed; every access
        /// locks the dictionary itself.
        /// </summary>
        readonly Dictionary<string, object[]> _pendingBars = new Dictionary<string, object[]>();

        /// <summary>
        /// Set only by AttachBrowser and read on the UI thread by ReloadPage and when refreshing
        /// _cefBrowser.
        /// </summary>
        ChromiumWebBrowser _browser;

        /// <summary>
        /// Kept so the time zone subscription is made once by WatchCommonSettings and can be
        /// removed in Dispose.
        /// </summary>
        SettingsCommon _commonSettings;

        protected KLineChartHandlerBase()
        {
            // First tick comes one interval after construction, then one every interval.
            _pushTimer = new System.Threading.Timer(_ => PushPendingBars(), null, PushInterval, PushInterval);
            // Removed again in Dispose, so every constructed handler must be disposed to drop this
            // static subscription.
            Loc.Current.PropertyChanged += OnLanguageChanged;
        }

        public string ServiceUrl => RalroRel.HttpServer.HttpServer.Url + "/" + HttpRequestHandlerId;

        /// <summary>
        /// For example PageUrl("index.html") yields ServiceUrl + "/file/kline/index.html", which
        /// GetFile maps to the kline folder under the installation directory.
        /// </summary>
        protected string PageUrl(string page) => ServiceUrl + "/file/kline/" + page;

        /// <summary>
        /// Called by GetWorkspace after the shared fields are filled and before serialization;
        /// fields the base never sets, such as layout and focusMode, can be set here.
        /// </summary>
        protected virtual void FillConfig(KcConfig config)
        {
        }

        /// <summary>
        /// Callers always enumerate a ToList copy of this list.
        /// </summary>
        protected abstract IReadOnlyList<MultiChartItem> Items { get; }

        /// <summary>
        /// Sent to the page as config.mode.
        /// </summary>
        protected abstract string Mode { get; }

        /// <summary>
        /// Called by SaveState only after item.ChartState already holds the new value and it
        /// differs from the old one.
        /// </summary>
        protected abstract Task PersistState(MultiChartItem item, string state);

        /// <summary>
        /// Called by SetResolution after item.Resolution is updated and before the old resolution's
        /// candles are released.
        /// </summary>
        protected abstract Task PersistResolution(MultiChartItem item, string resolution);

        /// <summary>
        /// Re-attaching the same browser does nothing; when a different one replaces it, the old
        /// browser's handlers are removed so its events no longer reach this handler.
        /// </summary>
        protected void AttachBrowser(ChromiumWebBrowser browser)
        {
            if (_browser == browser) return;
            if (_browser != null)
            {
                _browser.ConsoleMessage -= OnConsoleMessage;
                _browser.IsBrowserInitializedChanged -= OnBrowserInitializedChanged;
            }

            _browser = browser;
            SetControl(browser);
            browser.ConsoleMessage += OnConsoleMessage;
            browser.IsBrowserInitializedChanged += OnBrowserInitializedChanged;
            // Invoked directly so that a browser already initialized at attach time fills
            // _cefBrowser at once, since its changed event will not fire again; the empty event
            // args are ignored.
            OnBrowserInitializedChanged(browser, new System.Windows.DependencyPropertyChangedEventArgs());
        }

        protected ChromiumWebBrowser WebBrowser => _browser;

        protected override void OnSkinChanged(string themeName)
        {
            // Serializing the name turns it into a quoted JavaScript string literal, which is what
            // Call splices into the argument list.
            Call("setTheme", JsonConvert.SerializeObject(themeName));
        }

        /// <summary>
        /// Builds "window.tc &amp;&amp; window.tc.method(args);" and runs it in the main frame, so
        /// nothing happens until the page defines window.tc. argumentsJson is inserted verbatim and
        /// must already be a valid argument list. Without an initialized browser or a valid frame
        /// the call is dropped, so bars pushed before the page is ready are lost. Exceptions are
        /// logged as warnings and kept from reaching the timer thread or event callers.
        /// </summary>
        protected void Call(string method, string argumentsJson)
        {
            try
            {
                // The volatile field is read once into a local so the null check and the use see
                // the same instance while another thread may clear it.
                var browser = _cefBrowser;
                if (browser == null || browser.IsDisposed) return;
                var frame = browser.MainFrame;
                if (frame == null || !frame.IsValid) return;
                // The script runs without waiting for a result; "about:blank" is only the source
                // name reported for script errors.
                frame.ExecuteJavaScriptAsync("window.tc && window.tc." + method + "(" + argumentsJson + ");", "about:blank");
            }
            catch (Exception ex)
            {
                Logger?.LogWarning(ex, "KLine page call {Method}", method);
            }
        }

        // Both can fire from worker threads (CefSharp event, candle push timers), so the cached browser goes
        // through a plain field instead of the UI thread dependency property.
        volatile IBrowser _cefBrowser;

        void OnBrowserInitializedChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Becomes null when the browser is no longer initialized, which makes Call return
            // early from then on.
            _cefBrowser = _browser.IsBrowserInitialized ? _browser.GetBrowser() : null;
        }

        void OnLanguageChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the "CurrentLanguage" property reloads; the reload makes the page request the
            // workspace again, whose strings come from ChartLocalization.
            if (e.PropertyName == "CurrentLanguage") ReloadPage();
        }

        /// <summary>
        /// Started from GetWorkspace, so the time zone subscription exists only once the page has
        /// asked for its workspace; without a SettingService it is retried on the next request.
        /// </summary>
        void WatchCommonSettings()
        {
            if (_commonSettings != null || SettingService == null) return;
            _commonSettings = SettingService.GetSettings<SettingsCommon>();
            _commonSettings.PropertyChanged += OnCommonSettingChanged;
        }

        void OnCommonSettingChanged(object sender, PropertyChangedEventArgs e)
        {
            // The time zone reaches the page only as config.timezone inside the workspace, so a
            // reload is the way to apply a change.
            if (e.PropertyName == nameof(SettingsCommon.TradingViewTimeZoneId)) ReloadPage();
        }

        void ReloadPage()
        {
            // Marshalled to the UI thread because the language and settings events can arrive on
            // other threads; a browser whose Address is still empty is left alone so a page never
            // navigated is not loaded.
            GuiUtils.Invoke(() =>
            {
                var browser = _browser;
                if (browser != null && !browser.IsDisposed && !string.IsNullOrEmpty(browser.Address)) browser.Reload();
            }, true);
        }

        void OnConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            // Only warning level and above is logged, with the page source and line; lower levels
            // are dropped.
            if (e.Level >= LogSeverity.Warning) Logger?.LogWarning("KLine page console: {Message} ({Source}:{Line})", e.Message, e.Source, e.Line);
        }

        protected override void OnCandleUpdated(CandleUpdated obj)
        {
            base.OnCandleUpdated(obj);

            var bar = obj.Candle;
            // Updates without a market or candle, or for a market and resolution this handler has
            // no candle subscription for, are dropped.
            if (obj.Market == null || bar == null || !HasCandleSubscription(obj.Market.Id, obj.Resolution)) return;

            // Row layout is marketId, resolution, time, open, high, low, close, volume; time is
            // bar.Time times 1000, e.g. 1200 becomes 1200000, and element 2 is what
            // PushPendingBars sorts by.
            var data = new object[] {obj.Market.Id, obj.Resolution, bar.Time * 1000L, bar.Open, bar.High, bar.Low, bar.Close, bar.Volume};
            lock (_pendingBars) _pendingBars[obj.Market.Id + "_" + obj.Resolution + "_" + bar.Time] = data;
        }

        /// <summary>
        /// The buffer is swapped out under the lock and the page call is made after releasing it,
        /// so candle producers are not blocked by the browser. Bars are sent in ascending time
        /// order, e.g. buffered times 3000 and 1000 are pushed as 1000 then 3000. An empty buffer
        /// returns without any script call.
        /// </summary>
        void PushPendingBars()
        {
            List<object[]> bars;
            lock (_pendingBars)
            {
                if (_pendingBars.Count == 0) return;
                bars = _pendingBars.Values.OrderBy(x => (long) x[2]).ToList();
                _pendingBars.Clear();
            }

            Call("pushBars", Utilities.Serialize(bars));
        }

        [HttpMethod("GET", "/file/*")]
        public Task GetFile(HttpRequestArgs args)
        {
            try
            {
                var root = Path.GetFullPath(Configuration["InstallationDir"]);
                // Substring(6) strips "/file/", the query string is cut off, percent escapes are
                // decoded and slashes become backslashes, e.g. "/file/kline/app.js?v=2" gives
                // "kline\app.js".
                var relative = Uri.UnescapeDataString(args.Request.Path.Substring(6).Split('?')[0]).Replace('/', '\\');
                var path = Path.GetFullPath(Path.Combine(root, relative));
                // GetFullPath collapses ".." segments first, so the prefix test is made on the
                // resolved path; the trailing backslash also keeps a sibling folder such as
                // "klineX" from matching.
                if (!path.StartsWith(Path.Combine(root, "kline") + "\\", StringComparison.OrdinalIgnoreCase) || !File.Exists(path))
                {
                    args.Response.WriteString("not found", "text/plain");
                    return Task.CompletedTask;
                }

                var bytes = File.ReadAllBytes(path);
                args.Response.Headers.Add(new HttpHeader("Content-Type", ContentType(path)));
                // no-cache makes the browser revalidate files, so changed page files are picked up
                // on reload.
                args.Response.Headers.Add(new HttpHeader("Cache-Control", "no-cache"));
                args.Response.Headers.Add(new HttpHeader("Content-Length", bytes.Length.ToString()));
                args.Response.Write(new MemoryStream(bytes));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "KLine page file {Path}", args.Request.Path);
            }

            return Task.CompletedTask;
        }

        static string ContentType(string path)
        {
            // Text types get an explicit UTF-8 charset; any other extension falls back to the
            // MimeTypes lookup.
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".js":
                case ".mjs":
                    return "text/javascript; charset=utf-8";
                case ".css":
                    return "text/css; charset=utf-8";
                case ".html":
                    return "text/html; charset=utf-8";
                case ".json":
                    return "application/json; charset=utf-8";
                case ".svg":
                    return "image/svg+xml";
                default:
                    return MimeTypes.GetMimeType(Path.GetExtension(path));
            }
        }

        [HttpMethod("GET", "/api/workspace")]
        public async Task GetWorkspace(HttpRequestArgs args)
        {
            WatchCommonSettings();
            var settings = SettingsCharts;
            var config = new KcConfig
            {
                mode = Mode,
                theme = AppSkin.Current.IsLight ? "Light" : "Dark",
                timezone = SettingService.GetSettings<SettingsCommon>().TradingViewTimeZoneId,
                fontSize = settings.ChartFontSize,
                showIndicatorValuesOnScale = settings.ShowIndicatorValuesOnScale,
                showTopToolbarInFocusMode = settings.ShowTopToolbarInFocusMode,
                defaultIndicators = settings.IndicatorTemplates.FirstOrDefault(x => x.Name == settings.DefaultIndicatorTemplate)?.Content,
                strings = ChartLocalization.GetChartLabels()
            };
            FillConfig(config);

            var payload = new KcWorkspace {config = config, charts = new List<KcChart>()};
            foreach (var item in Items.ToList())
            {
                var chart = await ToChart(item);
                if (chart != null) payload.charts.Add(chart);
            }

            BrowserContainer.Respond(args, payload);
        }

        [HttpMethod("GET", "/{chartId}/history")]
        public async Task UdfHistory(HttpRequestArgs args)
        {
            var item = FindItem(args.Request.Path.Split('/')[1]);
            if (item?.Market != null)
            {
                var from = long.Parse(args.Request.QueryVariables["from"], System.Globalization.CultureInfo.InvariantCulture);
                var to = long.Parse(args.Request.QueryVariables["to"], System.Globalization.CultureInfo.InvariantCulture);
                var candles = await GetCandlesWithCache(item.Market, from, to, args.Request.QueryVariables["resolution"]);
                BrowserContainer.Respond(args, candles.ToBarsData());
            }
        }

        [HttpMethod("GET", "/api/chart")]
        public async Task GetChart(HttpRequestArgs args)
        {
            var item = FindItem(args.Request.QueryVariables["id"]);
            var chart = item == null ? null : await ToChart(item);
            if (chart == null) args.Response.WriteString("null", "application/json");
            else BrowserContainer.Respond(args, chart);
        }

        [HttpMethod("GET", "/api/bars")]
        public async Task GetBars(HttpRequestArgs args)
        {
            var item = FindItem(args.Request.QueryVariables["id"]);
            var resolution = args.Request.QueryVariables["resolution"];
            if (item?.Market == null || string.IsNullOrEmpty(resolution))
            {
                args.Response.WriteString("[]", "application/json");
                return;
            }

            var from = long.Parse(args.Request.QueryVariables["from"], System.Globalization.CultureInfo.InvariantCulture);
            var to = long.Parse(args.Request.QueryVariables["to"], System.Globalization.CultureInfo.InvariantCulture);
            var candles = await GetCandlesWithCache(item.Market, from, to, resolution);
            var result = candles.Where(x => x.Time >= from && x.Time <= to).Select(x => new object[] {x.Time * 1000L, x.Open, x.High, x.Low, x.Close, x.Volume}).ToList();
            BrowserContainer.Respond(args, result);
        }

        [HttpMethod("POST", "/api/state")]
        public async Task SaveState(HttpRequestArgs args)
        {
            var item = FindItem(args.Request.QueryVariables["id"]);
            var state = args.Request.GetContentBody();
            if (item != null && !string.IsNullOrEmpty(state) && item.ChartState != state)
            {
                item.ChartState = state;
                await PersistState(item, state);
            }

            args.Response.WriteString("{}", "application/json");
        }

        [HttpMethod("POST", "/api/resolution")]
        public async Task SetResolution(HttpRequestArgs args)
        {
            var item = FindItem(args.Request.QueryVariables["id"]);
            var resolution = args.Request.QueryVariables["resolution"];
            if (item != null && !string.IsNullOrEmpty(resolution) && item.Resolution != resolution)
            {
                var previous = item.Resolution;
                item.Resolution = resolution;
                await PersistResolution(item, resolution);
                ReleaseCandlesIfUnused(item.Market, previous);
            }

            args.Response.WriteString("{}", "application/json");
        }

        [HttpMethod("POST", "/api/log")]
        public Task Log(HttpRequestArgs args)
        {
            var level = args.Request.QueryVariables["level"];
            var message = args.Request.GetContentBody();
            if (level == "error") Logger.LogError("KLine page: {Message}", message);
            else Logger.LogInformation("KLine page: {Message}", message);
            args.Response.WriteString("{}", "application/json");
            return Task.CompletedTask;
        }

        [HttpMethod("GET", "/api/templates")]
        public Task GetTemplates(HttpRequestArgs args)
        {
            var settings = SettingsCharts;
            BrowserContainer.Respond(args, new KcTemplates
            {
                defaultName = settings.DefaultIndicatorTemplate,
                templates = settings.IndicatorTemplates.Select(x => new KcTemplate {name = x.Name, content = x.Content}).ToList()
            });
            return Task.CompletedTask;
        }

        [HttpMethod("POST", "/api/templates/save")]
        public Task SaveTemplate(HttpRequestArgs args)
        {
            var name = (args.Request.QueryVariables["name"] ?? "").Trim();
            var body = args.Request.GetContentBody();
            if (name.Length > 0 && !string.IsNullOrEmpty(body))
            {
                var list = SettingsCharts.IndicatorTemplates.Where(x => x.Name != name).ToList();
                list.Add(new StudiesTemplate {Name = name, Content = body});
                SettingsCharts.IndicatorTemplates = list;
            }

            args.Response.WriteString("{}", "application/json");
            return Task.CompletedTask;
        }

        [HttpMethod("POST", "/api/templates/delete")]
        public Task DeleteTemplate(HttpRequestArgs args)
        {
            var name = args.Request.QueryVariables["name"];
            var settings = SettingsCharts;
            settings.IndicatorTemplates = settings.IndicatorTemplates.Where(x => x.Name != name).ToList();
            if (settings.DefaultIndicatorTemplate == name) settings.DefaultIndicatorTemplate = null;
            args.Response.WriteString("{}", "application/json");
            return Task.CompletedTask;
        }

        [HttpMethod("POST", "/api/templates/default")]
        public Task SetDefaultTemplate(HttpRequestArgs args)
        {
            var name = args.Request.QueryVariables["name"];
            // An empty or missing name clears the default template.
            SettingsCharts.DefaultIndicatorTemplate = string.IsNullOrEmpty(name) ? null : name;
            args.Response.WriteString("{}", "application/json");
            return Task.CompletedTask;
        }

        [HttpMethod("POST", "/api/image")]
        public Task SaveImage(HttpRequestArgs args)
        {
            // copy / save-as chart: the page posts its screenshot as a base64 png body
            var action = args.Request.QueryVariables["action"];
            var name = args.Request.QueryVariables["name"] ?? "chart";
            var dataUrl = args.Request.GetContentBody() ?? "";
            var comma = dataUrl.IndexOf(',');
            args.Response.WriteString("{}", "application/json");
            if (comma < 0) return Task.CompletedTask;
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(dataUrl.Substring(comma + 1));
            }
            catch (FormatException)
            {
                return Task.CompletedTask;
            }

            GuiUtils.Invoke(() =>
            {
                var dir = CommonExtensions.ScreenshotsPath;
                var path = Path.Combine(dir, name.ToSafeFileName(CommonExtensions.SanitizeReplacement) + ".png");
                // "save-as" asks for a target file and stops on cancel. Any other action writes
                // into the screenshots folder under a free name. For example, if "chart.png"
                // exists the next tries are the localized copy prefix plus " chart.png", then the
                // prefix plus " 2 chart.png", " 3 chart.png", and so on.
                if (action == "save-as")
                {
                    var dialog = new Microsoft.Win32.SaveFileDialog
                    {
                        Title = Loc.Get("Dashboard.Save_chart_as"),
                        FileName = name.ToSafeFileName(CommonExtensions.SanitizeReplacement) + ".png",
                        InitialDirectory = dir,
                        Filter = "Portable Network Graphics|*.png",
                        DefaultExt = ".png"
                    };
                    if (dialog.ShowDialog(System.Windows.Application.Current.MainWindow) != true) return;
                    path = dialog.FileName;
                }
                else if (File.Exists(path))
                {
                    var prefix = Loc.Get("FolderBrowser.Copy");
                    var index = 0;
                    do
                    {
                        // Index 0 gives the prefix alone, and numbering then starts at 2.
                        path = Path.Combine(dir, (index == 0 ? $"{prefix} " : $"{prefix} {index + 1} ") + name.ToSafeFileName(CommonExtensions.SanitizeReplacement) + ".png");
                        index++;
                    } while (File.Exists(path));
                }

                try
                {
                    // Creates the screenshots folder, or the folder picked in the dialog, when it
                    // does not exist yet.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, bytes);
                    // "copy" also keeps the file on disk and then puts the decoded image on the
                    // clipboard; the bitmap is frozen so it becomes read-only.
                    if (action == "copy")
                    {
                        MainWindowViewModel.NotificationService?.ShowNotification(Loc.Get("ChartViewModel.Image_copied_to_clipboard"));
                        var image = new BitmapImage();
                        var stream = new MemoryStream(bytes);
                        using (image.DeferCachedLoad(stream))
                        {
                            image.EndInit();
                        }

                        image.Freeze();
                        System.Windows.Clipboard.SetImage(image);
                    }
                    else
                    {
                        // Any action other than "copy" shows the saved file name with a command
                        // that opens its folder.
                        MainWindowViewModel.NotificationService?.ShowNotification(Loc.Get("DashboardViewModel.Chart_saved_to_folder", Path.GetFileName(path)), new AWUISimpleCommand {Command = () => ExplorerUtils.OpenFolder(path)});
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Can't save chart screenshot");
                    // A failed write or clipboard set is logged and reported to the user with the
                    // file name and the error message.
                    MainWindowViewModel.NotificationService?.ShowErrorNotification(Loc.Get("DashboardViewModel.Can_not_save_chart_to_folder", Path.GetFileName(path), ex.GetMessage()));
                }
            }, true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unsubscribes only when no item shows the same market id at this resolution.
        /// exceptChartId lets a caller leave out a chart that is being removed or changed. A null
        /// market or empty resolution does nothing.
        /// </summary>
        protected void ReleaseCandlesIfUnused(Market market, string resolution, string exceptChartId = null)
        {
            if (market == null || string.IsNullOrEmpty(resolution)) return;
            if (!Items.ToList().Any(x => x.Id != exceptChartId && x.Market != null && x.Market.Id == market.Id && x.Resolution == resolution)) EnsureUnsubscribedFromCandles(market, resolution);
        }

        /// <summary>
        /// Returns null for an empty id, otherwise the first item whose Id matches.
        /// </summary>
        protected MultiChartItem FindItem(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            return Items.ToList().FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Returns null for an item without a market. Resolution falls back to the item's value,
        /// then DefaultChartInterval, then "30". Default indicators are sent only when the chart
        /// has no saved state, so a saved chart keeps its own studies.
        /// </summary>
        async Task<KcChart> ToChart(MultiChartItem item)
        {
            if (item.Market == null) return null;
            var exchange = await ExchangeRequests.Get(item.Market.ExchangeId);
            var resolutions = await ChartRequestsService.GetResolutions(item.Market.ExchangeId);
            var settings = SettingsCharts;
            return new KcChart
            {
                id = item.Id,
                marketId = item.Market.Id,
                exchange = exchange?.GetName(),
                symbol = item.Market.Symbol,
                baseSymbol = item.Market.BaseSymbol,
                quoteSymbol = item.Market.QuoteSymbol,
                pricePrecision = item.Market.Limits?.PricePrecision,
                volumePrecision = item.Market.Limits?.LotPrecision,
                resolution = item.Resolution ?? SettingsCharts.DefaultChartInterval ?? "30",
                resolutions = resolutions.Select(x => x.Resolution).ToList(),
                state = item.ChartState,
                defaultIndicators = string.IsNullOrEmpty(item.ChartState) ? settings.IndicatorTemplates.FirstOrDefault(x => x.Name == settings.DefaultIndicatorTemplate)?.Content : null
            };
        }

        /// <summary>
        /// Per-chart payload returned by GetChart and listed in the workspace; the precision values
        /// are null when the market has no limits.
        /// </summary>
        protected class KcChart
        {
            public string id { get; set; }
            public string marketId { get; set; }
            public string exchange { get; set; }
            public string symbol { get; set; }
            public string baseSymbol { get; set; }
            public string quoteSymbol { get; set; }
            public int? pricePrecision { get; set; }
            public int? volumePrecision { get; set; }
            public string resolution { get; set; }
            public List<string> resolutions { get; set; }
            public string state { get; set; }
            public string defaultIndicators { get; set; }
        }

        /// <summary>
        /// Configuration payload of the workspace; layout and focusMode are never set in this class
        /// and stay at their defaults unless FillConfig sets them.
        /// </summary>
        protected class KcConfig
        {
            public string mode { get; set; }
            public string theme { get; set; }
            public string timezone { get; set; }
            public int fontSize { get; set; }
            public bool showIndicatorValuesOnScale { get; set; }
            public bool focusMode { get; set; }
            public bool showTopToolbarInFocusMode { get; set; }
            public ChartLayout layout { get; set; }
            public string defaultIndicators { get; set; }
            public Dictionary<string, string> strings { get; set; }
        }

        /// <summary>
        /// One entry of the GetTemplates reply.
        /// </summary>
        private class KcTemplate
        {
            public string name { get; set; }
            public string content { get; set; }
        }

        /// <summary>
        /// Reply of GetTemplates: the default template name plus every saved template.
        /// </summary>
        private class KcTemplates
        {
            public string defaultName { get; set; }
            public List<KcTemplate> templates { get; set; }
        }

        /// <summary>
        /// Reply of GetWorkspace.
        /// </summary>
        protected class KcWorkspace
        {
            public KcConfig config { get; set; }
            public List<KcChart> charts { get; set; }
        }

        /// <summary>
        /// Clearing _cefBrowser before disposing the timer makes a callback already in flight
        /// return from Call without touching the page. Language and settings subscriptions are then
        /// removed, and base disposal runs last.
        /// </summary>
        public override void Dispose()
        {
            if (_browser != null)
            {
                _browser.ConsoleMessage -= OnConsoleMessage;
                _browser.IsBrowserInitializedChanged -= OnBrowserInitializedChanged;
            }

            _cefBrowser = null;
            _pushTimer.Dispose();
            Loc.Current.PropertyChanged -= OnLanguageChanged;
            if (_commonSettings != null) _commonSettings.PropertyChanged -= OnCommonSettingChanged;
            base.Dispose();
        }
    }
}
