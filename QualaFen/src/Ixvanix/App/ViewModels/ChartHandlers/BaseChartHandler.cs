/*
 * Base class for chart handlers that share one static candle cache and track which market and
 * resolution pairs this handler has registered for live candle updates. Cache and subscription
 * entries both use the key "{market.Id}_{resolution}". CandleUpdated notifications, once Init has
 * subscribed to them, upsert candles into the shared cache. GetCandlesWithCache serves ranges from
 * that cache or fetches them. Skin changes are sent as a ChangeTheme script to the browser given
 * by SetControl. Dispose releases the candle registrations, the trigger subscriptions and the skin
 * handler.
 */
using Ixvanix.App.Services.HttpHandlers;
using Ixvanix.Common;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Notifications.Candles;
using Ixvanix.Requests.Requests;
using CefSharp.Wpf;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using EvtaRia.Misc;
using System;
using QualaFen.Views;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixvanix.App.ViewModels.ChartHandlers
{
    internal abstract partial class BaseChartHandler : BaseHttpController
    {
        public ITriggerService TriggerService { get; set; }
        public ISettingService SettingService { get; set; }
        public IConfiguration Configuration { get; set; }
        public IChartRequestsService ChartRequestsService { get; set; }
        public IMarketRequestsService MarketRequests { get; set; }
        public IExchangeRequestsService ExchangeRequests { get; set; }
        public IMultiChartsRequestsService MultiChartsRequests { get; set; }
        public IMarketCatalog MarketsVm { get; set; }


        private SettingsCharts _settingsCharts;
        /// <summary>
        /// Loaded from SettingService on first access and kept afterwards, so SettingService must
        /// be set before any read.
        /// </summary>
        protected SettingsCharts SettingsCharts => _settingsCharts ?? (_settingsCharts = SettingService.GetSettings<SettingsCharts>());

        /// <summary>
        /// Belongs to this handler alone, so each pair is registered with MarketService once per
        /// handler and can be released in Dispose.
        /// </summary>
        private readonly Dictionary<string, (Market market, string resolution)> _candleSubscriptions = new Dictionary<string, (Market, string)>();
        /// <summary>
        /// Static, so every handler instance reads and writes the same cache entry for a given
        /// market and resolution.
        /// </summary>
        private static readonly ConcurrentDictionary<string, CandleCache> Cache = new ConcurrentDictionary<string, CandleCache>();

        protected BaseChartHandler()
        {
            // Hooked up in the constructor, so theme changes reach the handler even before Init or
            // SetControl has run.
            AppSkin.Current.SkinChanged += Current_SkinChanged;
        }

        public virtual void Init()
        {
            // TriggerService must be set before this call; until it runs, live candles do not
            // reach the cache.
            TriggerService.Subscribe<CandleUpdated>(this, OnCandleUpdated);

        }
        protected virtual void OnCandleUpdated(CandleUpdated obj)
        {
            // A market with Id 42 at resolution "60" maps to "42_60", the same entry
            // GetCandlesWithCache reads.
            var key = $"{obj.Market.Id}_{obj.Resolution}";
            var cache = Cache.GetOrAdd(key, k => new CandleCache());
            cache.Upsert(obj.Candle);
        }
        protected ChromiumWebBrowser Browser { get; private set; }

        public IMarketRequestsService MarketService { get; set; }
        public ILogger<BaseChartHandler> Logger { get; set; }

        public void SetControl(ChromiumWebBrowser browser)
        {
            Browser = browser;
        }

        private void Current_SkinChanged(object sender, EventArgs e)
        {
            var themeName = AppSkin.Current.IsLight ? "Light" : "Dark";

            try
            {
                // Exceptions from a derived override are logged rather than passed back to whoever
                // raised the skin event.
                OnSkinChanged(themeName);
            }
            catch (Exception ex)
            {
                Logger?.LogWarning(ex, "Changing the chart theme");
            }
        }

        protected virtual void OnSkinChanged(string themeName)
        {
            // Until SetControl has supplied a browser, the theme change is skipped.
            var browser = Browser;
            if (browser == null)
                return;

            BrowserContainer.ExecuteScriptAsync(browser, $"ChangeTheme('{themeName}');");
        }

        public override Task LogRequestError(Exception exception)
        {
            Logger.LogError(exception, GetType().Name);
            return Task.CompletedTask;
        }

        private string GetCandleSubscriptionKey(Market market, string resolution)
        {
            return $"{market.Id}_{resolution}";
        }
        protected void EnsureSubscribedToCandles(Market market, string resolution)
        {
            var key = GetCandleSubscriptionKey(market, resolution);
            
            // Both the check and the insert happen under the lock, so two concurrent callers
            // cannot both register the same pair.
            lock (_candleSubscriptions)
            {
                if (_candleSubscriptions.ContainsKey(key))
                    return;
                
                _candleSubscriptions[key] = (market, resolution);
            }
            
            // Reached only by the caller that added the key; the service call is made after the
            // lock is released.
            MarketService.RegisterForCandleUpdates(market, resolution);
        }
        protected void EnsureUnsubscribedFromCandles(Market market, string resolution)
        {
            var key = GetCandleSubscriptionKey(market, resolution);
            (Market market, string resolution) subscriptionInfo;
            
            lock (_candleSubscriptions)
            {
                if (!_candleSubscriptions.TryGetValue(key, out subscriptionInfo))
                    return;
                
                _candleSubscriptions.Remove(key);
            }

            // Uses the Market stored at subscribe time rather than the instance passed in, which
            // only needs a matching Id.
            MarketService.UnRegisterFromCandleUpdates(subscriptionInfo.market, subscriptionInfo.resolution);
        }
        protected bool HasCandleSubscription(string marketId, string resolution)
        {
            // Builds the key itself in the same format as GetCandleSubscriptionKey, so both must
            // change together.
            var key = $"{marketId}_{resolution}";
            lock (_candleSubscriptions)
            {
                return _candleSubscriptions.ContainsKey(key);
            }
        }
        protected void UnsubscribeFromAllCandles()
        {
            List<(Market market, string resolution)> toUnsubscribe;
            
            lock (_candleSubscriptions)
            {
                // Copies and clears under the lock, so the service calls below run on a snapshot
                // without holding it.
                toUnsubscribe = _candleSubscriptions.Values.ToList();
                _candleSubscriptions.Clear();
            }
            
            foreach (var (market, resolution) in toUnsubscribe)
            {
                MarketService.UnRegisterFromCandleUpdates(market, resolution);
            }
        }
        protected async Task<List<CandleInfo>> GetCandlesWithCache(Market market, long fromTime, long toTime,
            string resolution)
        {
            var key = $"{market.Id}_{resolution}";
            var cache = Cache.GetOrAdd(key, k => new CandleCache());
            // On a hit the stored candles are returned and no request is made.
            if (cache.TryGetCached(fromTime, toTime, resolution, out var candles))
                return candles;

            // Registers before fetching, so live updates for this pair start while the history
            // request runs.
            EnsureSubscribedToCandles(market, resolution);
            candles = await MarketRequests.GetBars(market, fromTime, toTime, resolution);
            cache.AddRange(candles);
            return candles;
        }

        public virtual string DialogId => null;

        public virtual void OnOpenAddChartDialog()
        {

        }

        /// <summary>
        /// Without removing the skin handler, the long-lived AppSkin.Current would keep this
        /// handler alive and keep calling it after disposal.
        /// </summary>
        public override void Dispose()
        {
            //Clear all candle subscriptions
            UnsubscribeFromAllCandles();
            //Unregister all trigger subscriptions
            TriggerService.UnsubscribeFromAll(this);
            //Unregister skin changed event
            AppSkin.Current.SkinChanged -= Current_SkinChanged;
        }
    }
}
