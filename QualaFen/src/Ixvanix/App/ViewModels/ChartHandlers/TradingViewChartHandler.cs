/*
 * Serves a TradingView-style chart page inside an embedded browser and answers its data requests
 * over the local HTTP server. SetMarket records the market and its exchange, then loads or reloads
 * the page at this handler's /file/index.html address, and that request renders a template filled
 * with the market symbol, the chosen interval and display settings. The page then calls /config,
 * /symbols and /history for resolutions, symbol info and candles, and calls /saveInterval when the
 * user changes the interval. CurrentMarket, CurrentInterval and the current exchange are state
 * shared by these handlers, so requests that read them need SetMarket to have run first.
 */
using Ixvanix.App.Models;
using Ixvanix.App.ViewModels.Markets;
using Ixvanix.Common.SDK;
using Ixvanix.Common.Helpers;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Models;
using CefSharp;
using EvtaRia.Misc;
using RalroRel.HttpServer;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Ixvanix.App.ViewModels.ChartHandlers
{
    internal class TradingViewChartHandler : BaseChartHandler
    {
        private readonly TradingViewDialogViewModel _tradingViewModel;

        /// <summary>
        /// Set together with CurrentMarket in SetMarket and read by the config and page handlers to
        /// fetch the exchange's resolutions.
        /// </summary>
        private ExchangeBase _currentExchange;

        public TradingViewChartHandler(TradingViewDialogViewModel tradingViewModel)
        {
            _tradingViewModel = tradingViewModel;
        }

        public MarketViewModel CurrentMarket { get; private set; }

        /// <summary>
        /// The resolution the page was rendered with or last saved through /saveInterval, used to
        /// unsubscribe from the matching candle stream when the market or interval changes.
        /// </summary>
        public string CurrentInterval { get; private set; }

        public IMarketProvider MarketPropsService { get; set; }

        public override string DialogId => _tradingViewModel.DialogId;

        public void SetMarket(MarketViewModel market)
        {
            // Kept so the previous market's candle subscription can be dropped after the switch.
            var oldMarket = CurrentMarket;

            CurrentMarket = market;

            _currentExchange = market.Exchange.Model;

            // Without a browser, only the state is updated, and nothing is unsubscribed or loaded.
            if (Browser is null) return;

            // Selecting the same market again keeps its subscription, and only a real switch drops
            // the old market's candles at the interval it was shown with.
            if (oldMarket != null && oldMarket != CurrentMarket)
            {
                EnsureUnsubscribedFromCandles(oldMarket.Model, CurrentInterval);
            }

            // An empty address means the page was never loaded, so the browser is sent to the
            // index template; otherwise the page is reloaded.
            if (string.IsNullOrEmpty(Browser.Address))
            {
                Browser.LoadUrlAsync(HttpServer.Url + '/' + HttpRequestHandlerId + "/file/index.html");
            } else
            {
                Browser.Reload();
            }
        }

        #region HTTP handlers

        [HttpMethod("GET", "/history")]
        public async Task Bars(HttpRequestArgs args)
        {
            // A non-numeric range bound makes long.Parse throw instead of producing an empty
            // response.
            var from = long.Parse(args.Request.QueryVariables["from"]);
            var to = long.Parse(args.Request.QueryVariables["to"]);
            var resolution = args.Request.QueryVariables["resolution"];
            var symbol = args.Request.QueryVariables["symbol"];

            if (!IsMarketMatches(symbol)) return;

            // Candles come from the base handler's cached lookup for the current market, then are
            // converted to bars and written as JSON.
            var candles = await GetCandlesWithCache(CurrentMarket.Model, from, to, resolution);

            BarsData barsData = candles.ToBarsData();

            args.Response.WriteString(barsData.ToJsonString(), "application/json");
        }

        [HttpMethod("POST", "/saveInterval")]
        public async Task SaveInterval(HttpRequestArgs args)
        {
            var interval = args.Request.QueryVariables["interval"];

            // The first save has nothing to drop; a changed interval unsubscribes the old stream
            // before the new value overwrites it, because the unsubscribe needs the old value.
            if (CurrentInterval != null && CurrentInterval != interval)
            {
                EnsureUnsubscribedFromCandles(CurrentMarket.Model, CurrentInterval);
            }

            CurrentInterval = interval;

            // Storing the interval per market id lets GetFile start the page on it next time,
            // since it prefers the stored ChartResolution.
            await MarketPropsService.SetChartResolutionAsync(CurrentMarket.Id, interval);
        }

        [HttpMethod("GET", "/config")]
        public async Task GetConfig(HttpRequestArgs args)
        {
            // Only the resolution names are sent to the page, and search is reported as supported.
            var resolutions = await ChartRequestsService.GetResolutions(_currentExchange.Id);

            ChartConfig config = new ChartConfig
            {
                SupportedResolutions = resolutions.Select(x => x.Resolution).ToList(),
                SupportsSearch = true
            };

            args.Response.WriteString(config.ToJsonString(), "application/json");
        }

        [HttpMethod("GET", "/symbols")]
        public async Task GetSymbolInfo(HttpRequestArgs args)
        {
            var symbol = args.Request.QueryVariables["symbol"];

            if (!IsMarketMatches(symbol)) return;

            var info = await GetSymbolInfo(CurrentMarket.Model);

            args.Response.WriteString(info.ToJsonString(), "application/json");
        }

        [HttpMethod("GET", "/file/*")]
        public async Task GetFile(HttpRequestArgs args)
        {
            // Strips the six-character "/file/" prefix and turns URL slashes into Windows
            // separators, so "/file/js/app.js" becomes "js\app.js".
            var path = args.Request.Path.Substring(6).Replace('/', '\\');

            var physicalPath = Path.Combine(Configuration["InstallationDir"], path);

            Stream file;
                
            // The page itself comes from an embedded resource rather than from disk, so its
            // placeholders can be filled with live values.
            if (path.EndsWith("index.html"))
            {
                string template = ContentHelper.GetEmbeddedResource("Ixvanix.App.Resources.Pages.chart.html", null);
                var resolutions = await ChartRequestsService.GetResolutions(_currentExchange.Id);

                var marketProps = await MarketPropsService.GetMarketAsync(CurrentMarket.Id);
                var commonSettings = SettingService.GetSettings<SettingsCommon>();
                var chartSettings = SettingService.GetSettings<SettingsCharts>();
                // A stored per-market resolution wins; otherwise the exchange's first resolution
                // is used, and if there is none, CurrentInterval becomes null.
                CurrentInterval = string.IsNullOrEmpty(marketProps?.ChartResolution)
                    ? resolutions.FirstOrDefault()?.Resolution
                    : marketProps.ChartResolution;

                var defaultTemplates = GetDefaultTemplates();
                var savedChart = _tradingViewModel.MultiChartItem?.Content;

                // A saved chart layout carries its own studies, so the default studies template is
                // cleared and only one of them reaches the page.
                if (!string.IsNullOrEmpty(savedChart))
                {
                    defaultTemplates = "";
                }

                // Plain string substitution inserts values verbatim, and a null replacement such
                // as a missing interval or chart id simply removes its placeholder.
                template = template
                    .Replace("{interval}", CurrentInterval)
                    .Replace("{chartId}", _tradingViewModel.MultiChartItem?.Id)
                    .Replace("{default_studies_template}", defaultTemplates ?? "")
                    .Replace("{saved_chart}", savedChart ?? "")
                    .Replace("{preserve_template_style}", chartSettings.PreserveTemplateStyleOnInitialLoad.ToString().ToLower()) // JS lower case boolean
                    .Replace("{symbol}", CurrentMarket.Model.Symbol ?? "")
                    .Replace("{service_url}", HttpServer.Url + '/' + HttpRequestHandlerId)
                    .Replace("{theme}", AppSkin.Current.IsLight ? "Light" : "Dark")
                    .Replace("{timezone}", commonSettings.TradingViewTimeZoneId)
                    .Replace("{locale}", LocaleProvider.GetTradingViewLocaleName())
                    .Replace("{chart_font_size}", chartSettings.ChartFontSize.ToString(CultureInfo.InvariantCulture))
                    .Replace("{show_study_last_value}", (chartSettings.ShowIndicatorValuesOnScale ? "true" : "false"));

                file = new MemoryStream(Encoding.UTF8.GetBytes(template));
            }
            else
            {
                // Other files are served from the installation directory only when their resolved
                // path lies under it; anything else is reported as not found.
                if (!IsInsideFolder(Configuration["InstallationDir"], physicalPath))
                {
                    throw new FileNotFoundException("File not found.", path);
                }

                file = new FileStream(physicalPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }

            // The requested path's extension picks the MIME type, so index.html is sent as HTML
            // even though its bytes come from memory.
            var extension = Path.GetExtension(physicalPath);

            args.Response.Headers.Add(new HttpHeader("Content-Type", extension.GetHttpMimeType()));
            // Both MemoryStream and FileStream report Length, which gives the exact body size for
            // the header.
            args.Response.Headers.Add(new HttpHeader("Content-Length", file.Length.ToString()));

            args.Response.Write(file);
            // Closing after the write releases the file handle for files read from disk.
            file.Close();

            await Task.CompletedTask;
        }

        #endregion

        private bool IsMarketMatches(string symbol)
        {
            return true;
        }

        /// <summary>
        /// Resolves both paths to absolute form and compares them by prefix, ignoring case.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string filePath)
        {
            // An empty base directory falls back to the current working directory.
            var root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // The trailing separator stops a sibling folder from matching: with the root
            // "C:\App\", the path "C:\AppData\x" fails, whereas a bare "C:\App" prefix would
            // accept it.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }

            return Path.GetFullPath(filePath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
