using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using CefSharp;
using CefSharp.Wpf;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using RalroRel.HttpServer;

namespace Ixvanix.App.ViewModels.ChartHandlers
{
    internal abstract partial class BaseChartHandler
    {
        /// <summary>The chart library's symbol description of a market (UDF "symbols").</summary>
        protected async Task<SymbolInfo> GetSymbolInfo(Market market)
        {
            var exchange = await ExchangeRequests.Get(market.ExchangeId);
            var resolutions = await ChartRequestsService.GetResolutions(market.ExchangeId);
            var precision = market.Limits?.PricePrecision ?? 8;
            return new SymbolInfo
            {
                Name = market.Symbol, Ticker = market.Symbol, Description = market.BaseSymbol + "/" + market.QuoteSymbol,
                Type = "crypto", Session = "24x7", Exchange = exchange?.Title, ListedExchange = exchange?.Title,
                Timezone = SettingService.GetSettings<Ixvanix.Models.Settings.SettingsCommon>().TradingViewTimeZoneId,
                Minmov = 1, PriceScale = (long)Math.Pow(10, precision), HasIntraday = true,
                SupportedResolutions = resolutions.Select(x => x.Resolution).ToList(),
                VolumePrecision = market.Limits?.LotPrecision ?? 2, DataStatus = "streaming", CurrencyCode = market.QuoteSymbol
            };
        }

        /// <summary>The content of the default indicator template, null when none is set.</summary>
        protected string GetDefaultTemplates() =>
            SettingsCharts.IndicatorTemplates.FirstOrDefault(x => x.Name == SettingsCharts.DefaultIndicatorTemplate)?.Content;
    }

    internal static class ContentHelper
    {
        /// <summary>An embedded resource of the app (assembly null) as text; null when it is not there.</summary>
        public static string GetManifestResourceContent(string name, Assembly assembly)
        {
            using var stream = (assembly ?? typeof(ContentHelper).Assembly).GetManifestResourceStream(name);
            if (stream == null) return null;
            using var reader = new StreamReader(stream, Encoding.UTF8);
            return reader.ReadToEnd();
        }

        public static string GetEmbeddedResource(string name, Assembly assembly) => GetManifestResourceContent(name, assembly);

        public static string ToJson(object value) => value.ToJsonString();
    }

    internal static class LocaleProvider
    {
        public static string GetCurrentCultureName() => Loc.Current.CurrentLanguage ?? "en";

        /// <summary>The chart library names locales by language, with zh_TW for traditional Chinese.</summary>
        public static string GetTradingViewLocaleName()
        {
            var name = GetCurrentCultureName();
            return name.StartsWith("zh-TW", StringComparison.OrdinalIgnoreCase) || name.StartsWith("zh-Hant", StringComparison.OrdinalIgnoreCase)
                ? "zh_TW" : name.Split('-')[0];
        }
    }

    internal static class HttpRequestArgsExtensions
    {
        public static void WriteObject(this HttpRequestArgs args, object value) => args.Response.WriteString(value.ToJsonString(), "application/json");
    }
}

internal static class FrameRateHelper
{
    /// <summary>The frame rate of an off-screen browser (CEF's default).</summary>
    public static int WindowlessFrameRate() => 30;
}

internal static class CommonExtensions
{
    public const string SanitizeReplacement = "_";

    /// <summary>Chart screenshots go to Pictures\QualaFen.</summary>
    public static string ScreenshotsPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "QualaFen");

    public static string ToSafeFileName(this string name, string replacement) =>
        string.Join(replacement, name.Split(Path.GetInvalidFileNameChars()));

    public static string GetMessage(this Exception exception) => exception.GetBaseException().Message;

    /// <summary>Starts loading the image from the stream; the caller ends it with EndInit, then disposes the stream.</summary>
    public static IDisposable DeferCachedLoad(this BitmapImage image, Stream stream)
    {
        image.BeginInit();
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.StreamSource = stream;
        return stream;
    }
}

namespace QualaFen.Views
{
    public sealed partial class BrowserContainer
    {
        /// <summary>Runs a script in the browser's page; nothing happens while it has no page.</summary>
        public static void ExecuteScriptAsync(ChromiumWebBrowser browser, string script)
        {
            if (browser != null && !browser.IsDisposed && browser.IsBrowserInitialized) browser.ExecuteScriptAsync(script);
        }

        public static void ExecuteJsMethod(ChromiumWebBrowser browser, string script) => ExecuteScriptAsync(browser, script);

        /// <summary>Answers a page request with the value as JSON.</summary>
        public static void Respond(HttpRequestArgs args, object value) => args.Response.WriteString(value.ToJsonString(), "application/json");

        public static void WriteJson(HttpRequestArgs args, object value) => Respond(args, value);
    }
}
