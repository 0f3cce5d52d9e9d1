/*
 * Keeps chart items for each workspace in storage. It reads, creates, updates and deletes
 * MultiChartItem records through IStorageService and reports most changes through ITriggerService.
 * Market data comes from marketRequests when items are listed or added, and Get leaves out stored
 * items whose market lookup returns null. Presets come from MultiChartPresets; GetPresets filters
 * them by exchange properties, and AddFromPreset turns them into stored items after clearing two
 * cache entries for the exchange. Each update method reads the stored item, changes one field and
 * writes it back, and interval and order changes send no trigger.
 */
using Ixvanix.Common;
using Ixvanix.Common.Storage;
using Ixvanix.Misc.Services;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.Markets.Extensions;
using Ixvanix.Services.Markets.Misc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixvanix.Services.Markets.Services.Implementation
{
    public class MultiChartService : IMultiChartService
    {
        private readonly ILogger<MultiChartService> logger;
        private readonly IStorageService storageService;
        private readonly ITriggerService triggerService;
        private readonly ICacheService cacheService;
        private readonly IMarketService marketService;
        private readonly IExchangeRequestsService exchangeRequestsService;
        private readonly ITickerRequestService tickerRequest;
        private readonly IMarketRequestsService marketRequests;

        public MultiChartService(ILogger<MultiChartService> logger, 
            IStorageService storageService,
            ITriggerService triggerService,
            ICacheService cacheService,
            IMarketService marketService,
            IExchangeRequestsService exchangeRequestsService,
            ITickerRequestService tickerRequest,
            IMarketRequestsService marketRequests)
        {
            this.logger = logger;
            this.storageService = storageService;
            this.triggerService = triggerService;
            this.cacheService = cacheService;
            this.marketService = marketService;
            this.exchangeRequestsService = exchangeRequestsService;
            this.tickerRequest = tickerRequest;
            this.marketRequests = marketRequests;
        }

        /// <summary>
        /// Get multi charts for a specific workspace.
        /// </summary>
        public async Task<List<MultiChartItem>> Get(string? workspaceId = null)
        {
            // Uses plain equality on WorkspaceId, so a null argument selects only items with no
            // workspace. Items are sorted by OrderIndex, and items with the same index are sorted
            // by when they were added.
            var charts = storageService
                .GetMultiChartItems()
                .Where(x => x.WorkspaceId == workspaceId)
                .OrderBy(x => x.OrderIndex)
                .ThenBy(x => x.Added);


            var result = new List<MultiChartItem>();
            foreach (var chart in charts)
            {
                // Market is set on the stored object before the null check. Items whose lookup
                // returns null are left out of the result but stay in storage.
                chart.Market = await this.marketRequests.GetMarket(chart.MarketId, chart.ExchangeId);
                if (chart.Market == null)
                {
                    continue;
                }

                result.Add(chart);
            }

            return result;
        }

        /// <summary>
        /// Get multi chart presets.
        /// </summary>
        public async Task<List<ChartsPreset>> GetPresets(string exchangeId)
        {
            // When the exchange's props report no 24-hour price change info, presets that require
            // it are removed, so the caller never sees them for that exchange.
            var result = MultiChartPresets.GetPresets();
            var props = await this.exchangeRequestsService.GetProps(exchangeId);
            if(!props.Has24HrPriceChangeInfo)
            {
                result = result.Where(x => x.Requires24hrChangeInfo == false).ToList();
            }

            return result;
        }

        /// <summary>
        /// Add multi chart.
        /// </summary>
        public async Task Add(string exchangeId, string marketId, string? workspaceId, string? resolution = null)
        {
            var item = new MultiChartItem();
            item.Id = System.Guid.NewGuid().ToString();
            item.MarketId = marketId;
            item.ExchangeId = exchangeId;
            // The lookup result is not checked here, so the item is stored even when it is null.
            item.Market = await this.marketRequests.GetMarket(marketId, exchangeId);
            item.Added = DateTime.Now;
            // With no resolution given, the chart defaults to "3".
            item.Resolution = resolution ?? "3";
            item.WorkspaceId = workspaceId;

            this.storageService.AddToMultiCharts(item);
            await this.triggerService.SendMultiChartItemAdded(item);
        }

        /// <summary>
        /// Update multi chart interval.
        /// </summary>
        public Task UpdateInterval(string chartId, string interval)
        {
            // An unknown chart id makes this a silent no-op.
            var chartItem = this.storageService.GetMultiChartItem(chartId);
            if (chartItem == null)
                return Task.CompletedTask;

            chartItem.Resolution = interval;
            this.storageService.UpdateMultiChartItem(chartItem);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Update multi chart content.
        /// </summary>
        public async Task UpdateContent(string chartId, string content, string? senderId = null)
        {
            var chartItem = this.storageService.GetMultiChartItem(chartId);
            if (chartItem != null)
            {
                // Compares hash codes of the old and new content. Equal codes, including both
                // being null, return early with no write and no trigger.
                var chartHashcode = chartItem.Content?.GetHashCode();
                var contentHashcode = content?.GetHashCode();
                if (chartHashcode == contentHashcode)
                    return;

                chartItem.Content = content;
                this.storageService.UpdateMultiChartItem(chartItem);
            }

            this.triggerService.SendMultiChartItemUpdated(chartItem, senderId);
        }

        /// <summary>
        /// Update multi chart state.
        /// </summary>
        public async Task UpdateChartState(string chartId, string state, string? senderId = null)
        {
            var chartItem = this.storageService.GetMultiChartItem(chartId);
            if (chartItem != null)
            {
                // Unchanged state returns before the write and the notification. An unknown id
                // does nothing.
                if (chartItem.ChartState == state)
                    return;

                chartItem.ChartState = state;
                this.storageService.UpdateMultiChartItem(chartItem);
                this.triggerService.SendMultiChartItemUpdated(chartItem, senderId);
                await Task.CompletedTask;
            }
        }

        /// <summary>
        /// Update multi chart order.
        /// </summary>
        public Task UpdateOrder(string chartId, int order)
        {
            var chartItem = this.storageService.GetMultiChartItem(chartId);
            if (chartItem != null)
            {
                // Only this item's OrderIndex changes, and other items keep theirs. Two items can
                // therefore share an index, and Get then orders them by their Added time.
                chartItem.OrderIndex = order;
                this.storageService.UpdateMultiChartItem(chartItem);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Remove multi chart.
        /// </summary>
        public async Task Remove(string chartId)
        {
            // The item is removed from storage before the removal is announced.
            this.storageService.RemoveFromMultiCharts(chartId);
            await this.triggerService.SendMultiChartItemRemoved(chartId);
        }

        /// <summary>
        /// Add multi charts from preset.
        /// </summary>
        public async Task<int> AddFromPreset(string exchangeId, string presetCode, string? workspaceId, string? resolution = null)
        {
            // Removes the cache entries keyed by each constant plus this exchange id, before
            // markets and tickers are fetched below.
            this.cacheService.Remove(Constants.CacheKeys.EXCHANGE_TICKERS_KEY + exchangeId);
            this.cacheService.Remove(Constants.CacheKeys.ASSETS_KEY + exchangeId);

            var markets = await this.marketService.GetMarkets(exchangeId);
            var tickers = await this.tickerRequest.GetAll(exchangeId);
            // Each market gets the first ticker whose Symbol matches its own, or null when there
            // is none.
            foreach (var market in markets)
                market.Ticker = tickers.FirstOrDefault(x => x.Symbol == market.Symbol);

            var charts = MultiChartPresets.GetResults(presetCode, markets, resolution);
            // A null or empty preset result stores nothing and returns 0.
            if (charts == null || charts.Any() == false)
                return 0;

            foreach (var chart in charts)
            {
                // Preset results get a fresh id, this exchange, the current time and the target
                // workspace. Each item is then stored and announced one by one, in the order the
                // preset produced them.
                chart.Id = Guid.NewGuid().ToString();
                chart.ExchangeId = exchangeId;
                chart.Added = DateTime.Now;
                chart.WorkspaceId = workspaceId;

                this.storageService.AddToMultiCharts(chart);
                await this.triggerService.SendMultiChartItemAdded(chart);
            }

            // Returns how many charts were created from the preset.
            return charts.Count;
        }
    }
}
