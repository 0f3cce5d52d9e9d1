/*
 * Serves price candles for a market and resolution by combining a database table per market and
 * resolution, a live-candle cache and the exchange's market data API. GetCandles clamps the time
 * range, takes a per-market, per-resolution semaphore and calls FetchCandles. FetchCandles uses a
 * continuous run of stored candles where one starts at the requested time, and otherwise downloads
 * candles through BackfillCandles, retrying on rate-limit errors. Downloaded candles are written
 * back to the table with each row's NextTime set to the following candle's time. Separately,
 * websocket updates refresh the live candle and are pushed as CandleUpdated notifications, and
 * reference counts in the cache decide when to subscribe or unsubscribe from the exchange's bar
 * updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Common.Storage;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Requests.Notifications.Candles;
using Ixvanix.Requests.Notifications.WebSocket;
using Ixvanix.Requests.Requests;
using MediatR;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Retry;

namespace Ixvanix.Services.Markets.Services.Implementation
{
    public class CandlesService : ICandlesService
    {
        private readonly IRelationalDbStorageService dbStorageService;
        private readonly IExchangeRequestsService exchangeRequests;
        private readonly IApiProvider apiProvider;
        private readonly ICacheService cacheService;
        private readonly ITriggerService triggerService;
        private readonly IChartRequestsService chartRequestsService;
        private readonly IMarketService marketService;
        private readonly ILogger<CandlesService> logger;

        /// <summary>
        /// Shared by all instances: a rate-limited request is retried up to 5 times, one second
        /// apart, so one call can make at most 6 attempts. Any other exception is not retried.
        /// </summary>
        private static readonly AsyncRetryPolicy retryPolicy = Policy
            .Handle<WebException>(IsTooManyRequestsException)
            .WaitAndRetryAsync(5, _ => TimeSpan.FromSeconds(1));

        public CandlesService(
                    IRelationalDbStorageService relationalDbStorageService,
                    IExchangeRequestsService exchangeRequests,
                    IApiProvider apiProvider,
                    ICacheService cacheService,
                    ITriggerService triggerService,
                    IChartRequestsService chartRequestsService,
                    IMarketService marketService,
                    ILogger<CandlesService> logger)
        {
            this.dbStorageService = relationalDbStorageService;
            this.exchangeRequests = exchangeRequests;
            this.apiProvider = apiProvider;
            this.cacheService = cacheService;
            this.triggerService = triggerService;
            this.chartRequestsService = chartRequestsService;
            this.marketService = marketService;
            this.logger = logger;
        }

        /// <summary>
        /// A WebException counts as rate limiting when its HTTP status is 429 or its message
        /// contains either phrase, compared case-insensitively, because some exchanges report
        /// throttling only in the message text.
        /// </summary>
        private static bool IsTooManyRequestsException(Exception ex)
        {
            if (!(ex is WebException webEx))
                return false;

            return (webEx.Response as HttpWebResponse)?.StatusCode == (HttpStatusCode)429 ||
                    ex.Message.IndexOf("Too Many Requests", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    ex.Message.IndexOf("Too Many Visits", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// For example, 100 candles of a resolution whose bar is 60 seconds give from = now - 6000.
        /// </summary>
        public Task<List<CandleInfo>> GetLastNCandles(Market market, long count, string resolution)
        {
            long to = DateUtils.GetTimestampInSeconds();
            long from = to - resolution.GetSingleBarSeconds() * count;
            return GetCandles(market, from, to, resolution);
        }

        public async Task HandleWebSocketUpdate(CandlesWebsocketUpdate update)
        {
            // The exchange's own resolution name is matched case-insensitively to the internal
            // resolution, which keys the live-candle cache and the notification.
            var market = await marketService.GetMarketBySymbol(update.ExchangeId, update.MarketSymbol);
            var resolutions = await chartRequestsService.GetResolutions(update.ExchangeId);
            var resolution = resolutions.FirstOrDefault(x => x.OriginalResolution.Equals(update.OriginalResolution, StringComparison.OrdinalIgnoreCase))?.Resolution;
            var notification = new CandleUpdated(update, resolution.GetSingleBarSeconds())
            {
                Market = market,
                Resolution = resolution
            };
            // The live candle is stored first and the cached empty-candle-set entry is removed
            // before subscribers are notified.
            cacheService.UpdateCandle(market.Id, notification.Resolution, notification.Candle);
            cacheService.RemoveEmptyCandlesSetCache(market.Id, notification.Resolution);
            await triggerService.Push(notification);
        }

        public async Task RegisterForUpdates(Market market, string resolution)
        {
            // The cache returns a registration count, and only the first registration for this
            // market and resolution opens an exchange subscription.
            if (cacheService.RegisterCandlesResolution(market.ExchangeId, market.Id, resolution) == 1)
            {
                var exchange = await exchangeRequests.Get(market.ExchangeId);
                if (exchange is null)
                    return;
                await apiProvider.Get<IMarketDataApi>(exchange).SubscribeForBarsUpdate(market, resolution);
            }
        }

        public async Task UnregisterFromUpdates(Market market, string resolution)
        {
            // Only when the count falls to 0 is the exchange subscription closed.
            if (cacheService.UnregisterCandlesResolution(market.ExchangeId, market.Id, resolution) == 0)
            {
                var exchange = await exchangeRequests.Get(market.ExchangeId);
                if (exchange is null)
                    return;
                await apiProvider.Get<IMarketDataApi>(exchange).UnsubscribeFromBarsUpdate(market, resolution);
            }
        }

        public async Task<List<CandleInfo>> GetCandles(Market market, long from, long to, string resolution)
        {
            var exchange = await exchangeRequests.Get(market.ExchangeId);
            // The table must exist before FetchCandles reads from or writes to it.
            EnsureCandlesTable(exchange, market, resolution);

            // A range ending in the future is cut back to now, and a negative start is raised to
            // 0.
            long now = DateUtils.GetTimestampInSeconds();
            if (to > now)
                to = now;
            if (from < 0)
                from = 0;

            // The semaphore is held for the whole read-from-cache, download and write-back
            // sequence, so concurrent requests for the same market and resolution run one at a
            // time.
            var semaphore = cacheService.GetCandlesSemaphore(market.Id, resolution);
            List<CandleInfo> candles = null;
            try
            {
                await semaphore.WaitAsync();
                candles = await FetchCandles(market, exchange, from, to, resolution);
            }
            finally
            {
                semaphore.Release();
            }

            return candles;
        }

        private async Task<List<CandleInfo>> FetchCandles(Market market, ExchangeBase exchange, long from, long to, string resolution)
        {
            // The cache is read once for the whole range, and each pass of the loop filters that
            // result from the current from onward.
            var cachedCandles = GetContinuousCandlesFromCache(exchange, market, from, to, resolution);
            List<CandleInfo> candles = new List<CandleInfo>();
            List<CandleInfo> pendingCandles = new List<CandleInfo>();
            try
            {
                long intervalSeconds = resolution.GetSingleBarSeconds();
                bool loop = true;
                while (loop)
                {
                    var newCandles = cachedCandles
                                                .Where(x => x.Time >= from)
                                                .ToList();
                    // Cached candles count only if the first one lies within one bar of from. For
                    // example, with 60-second bars and from = 1000, a first cached candle at 1030
                    // is used, while one at 1060 means a gap and the server is asked instead.
                    if (newCandles.Any() && newCandles.First().Time - from < intervalSeconds)
                    {
                        // Cached candles start right at the requested time.
                        candles.AddRange(newCandles);
                        // Candles downloaded in earlier passes are written before the cached run
                        // is added, so they get NextTime values from one another.
                        UpdateCandlesCache(pendingCandles, exchange, market, resolution);
                        pendingCandles.Clear();
                    }
                    else
                    {
                        // A download that returns nothing ends the loop, and the candles gathered
                        // so far are returned.
                        var fetchedCandles = await BackfillCandles(exchange, market, from, to, resolution);
                        if (fetchedCandles.Count == 0)
                            break;
                        candles.AddRange(fetchedCandles);
                        pendingCandles.AddRange(fetchedCandles);
                        // Only the newest downloaded candle is offered to the live-candle cache.
                        UpdateCandlesCacheInfo(fetchedCandles.LastOrDefault(), market, resolution);
                    }

                    // The time of last candle.
                    long? lastCandleTime = candles.LastOrDefault()?.Time;
                    if (!lastCandleTime.HasValue)
                    {
                        loop = false;
                    }
                    else
                    {
                        // Keep looping only while a whole further bar plus one second still fits
                        // before "to" and the last pass added a candle. For example, with a
                        // 60-second bar, a last candle at 1000 and to = 1061, another pass is made
                        // from 1001. With to = 1060 the loop stops.
                        loop = lastCandleTime.Value + intervalSeconds + 1 <= to && lastCandleTime.Value >= from;
                        if (loop)
                            from = lastCandleTime.Value + 1;
                    }
                }
            }
            finally
            {
                // Store the fetched candles even if the loop was left early.
                UpdateCandlesCache(pendingCandles, exchange, market, resolution);
            }

            return candles;
        }

        private void UpdateCandlesCacheInfo(CandleInfo candle, Market market, string resolution)
        {
            if (candle == null)
                return;

            long barSeconds = resolution.GetSingleBarSeconds();
            // NextTime is the open time of the following bar. If that time has already passed, the
            // candle is closed and is not stored as the live candle.
            candle.NextTime = candle.Time + barSeconds;
            if (candle.NextTime < DateUtils.GetTimestampInSeconds())
                return;

            cacheService.UpdateCandle(market.Id, resolution, candle);
            cacheService.RemoveEmptyCandlesSetCache(market.Id, resolution);
        }

        private async Task<List<CandleInfo>> BackfillCandles(ExchangeBase exchange, Market market, long from, long to, string resolution)
        {
            // The first request may return candles that start well after from, for example when
            // the exchange caps the number of bars per reply.
            long oneCandleSeconds = resolution.GetSingleBarSeconds();
            List<CandleInfo> candles = await GetCandlesFromServer(exchange, market, from, to, resolution);
            // While the earliest candle is at least one bar after from, earlier ranges are
            // requested and prepended. The counter stops the loop at i = 30, so at most 30
            // requests are made in total.
            for (int i = 1; candles.Count > 0 && candles[0].Time - from >= oneCandleSeconds; ++i)
            {
                if (i == 30)
                {
                    logger.LogWarning("BackfillCandles: Stopped after {iteration} requests: {marketId}, {resolution}, {from}, {to}", i, market?.Id, resolution, from, to);
                    break;
                }

                long endTime = candles[0].Time;
                // The filter keeps only candles in [from, endTime), so a candle already held is
                // never inserted again.
                var newCandles = (await GetCandlesFromServer(exchange, market, from, endTime - 1, resolution))
                                        .Where(x => x.Time >= from && x.Time < endTime)
                                        .ToList();
                // An empty earlier range means the exchange has no older data, so the loop stops.
                if (newCandles.Count == 0)
                    break;

                candles.InsertRange(0, newCandles);
            }

            return candles;
        }

        private async Task<List<CandleInfo>> GetCandlesFromServer(ExchangeBase exchange, Market market, long from, long to, string resolution)
        {
            // Only rate-limit failures are retried. Any other error reaches the caller after the
            // retries.
            var barsData = await retryPolicy.ExecuteAsync(() => GetBars(exchange, market, from, to, resolution));
            return barsData.ConvertToCandles(market, resolution);
        }

        private async Task<BarsData> GetBars(ExchangeBase exchange, Market market, long from, long to, string resolution)
        {
            try
            {
                return await apiProvider.Get<IMarketDataApi>(exchange).GetBars(market, from, to, resolution);
            }
            catch (Exception ex) when (!IsTooManyRequestsException(ex))
            {
                logger.LogError(ex, "Error getting candles from server.");
                throw;
            }
        }

        private void EnsureCandlesTable(ExchangeBase exchange, Market market, string resolution)
        {
            // The cache flag skips the CREATE statement after its first run for this market and
            // resolution.
            if (cacheService.IsCandlesTableCreated(market.Id, resolution))
                return;

            string marketTableName = GetTableName(exchange, market, resolution);
            // Time is the primary key, so the INSERT OR REPLACE in UpdateCandlesCache overwrites a
            // row with the same timestamp. The column order matches the positional reads in
            // GetCandlesFromCache.
            dbStorageService.ExecuteQuery("CREATE TABLE IF NOT EXISTS " + QuoteIdentifier(marketTableName) + " (Time INTEGER PRIMARY KEY, Open REAL, High REAL, Low REAL, Close REAL, Volume REAL, NextTime INTEGER)");
            cacheService.SetCandlesTableCreated(market.Id, resolution);
        }

        private List<CandleInfo> GetContinuousCandlesFromCache(ExchangeBase exchange, Market market, long from, long to, string resolution)
        {
            try
            {
                // Check if we have these candles in cache.
                List<CandleInfo> candles = GetCandlesFromCache(from, to, exchange, market, resolution);

                // Stored candles may end one bar before to because the newest bar is still open,
                // and the live candle can fill that slot.
                AddNextCandleFromCache(candles, market, from, to, resolution);

                // A gap anywhere makes the whole cached set unusable, and the empty result makes
                // FetchCandles download from the server.
                if (!candles.IsCandlesContinuous())
                {
                    logger.LogDebug("GetCandles: Some candles are missing: {marketId}, {resolution}", market?.Id, resolution);
                    return new List<CandleInfo>();
                }

                return candles;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error getting candles.");
                return new List<CandleInfo>();
            }
        }

        private void AddNextCandleFromCache(List<CandleInfo> candles, Market market, long from, long to, string resolution)
        {
            if (candles?.Any() != true)
                return;

            // The next candle is the one opened right after the last candle.
            long barSeconds = resolution.GetSingleBarSeconds();
            long endTime = candles.Last().Time;
            // The live candle is looked up only when exactly one more bar fits before to. For
            // example, with 60-second bars and a last stored candle at 1000, to must be between
            // 1060 and 1119, and the candle at 1060 is requested.
            if (endTime + barSeconds <= to && endTime + 2 * barSeconds > to)
            {
                // Use the cached candle only if the cache was updated in the recent 10s.
                if ((DateTime.Now - cacheService.GetLiveCandleUpdateTime(market.Id, resolution)).TotalSeconds > 10)
                    return;

                var nextCandle = cacheService.GetLiveCandle(market.Id, resolution, endTime + barSeconds);
                if (nextCandle != null)
                {
                    candles.Add(nextCandle);
                }
            }
        }

        private List<CandleInfo> GetCandlesFromCache(long from, long to, ExchangeBase exchange, Market market, string resolution)
        {
            try
            {
                string marketTableName = GetTableName(exchange, market, resolution);

                // Both bounds are inclusive and rows come back in ascending time order, which
                // FetchCandles depends on when it checks the first candle and appends in sequence.
                using var reader = dbStorageService.ExecuteQuery($"SELECT Time, Open, High, Low, Close, Volume, NextTime FROM {QuoteIdentifier(marketTableName)} WHERE Time >= {from} AND Time <= {to} ORDER BY Time");

                var candles = new List<CandleInfo>();
                while (reader.ReadNext())
                {
                    candles.Add(new CandleInfo
                    {
                        Time = reader.GetLong(0),
                        Open = reader.GetDecimal(1),
                        High = reader.GetDecimal(2),
                        Low = reader.GetDecimal(3),
                        Close = reader.GetDecimal(4),
                        Volume = reader.GetDecimal(5),
                        NextTime = reader.GetLong(6)
                    });
                }

                return candles;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error getting candles from server, MarketData table name.");
                throw;
            }
        }

        private void UpdateCandlesCache(List<CandleInfo> candles, ExchangeBase exchange, Market market, string resolution)
        {
            try
            {
                // The last candle of the list has no known successor, so at least two candles are
                // needed to write one row.
                if (candles.Count < 2)
                    return;

                // Update candles next time.
                string marketTableName = GetTableName(exchange, market, resolution);
                List<object[]> rows = new List<object[]>();
                // Every candle except the last is written with NextTime set to the time of the
                // candle after it. The last one stays pending in the caller's list.
                for (int i = 0; i < candles.Count - 1; ++i)
                {
                    CandleInfo candle = candles[i];
                    candle.NextTime = candles[i + 1].Time;
                    rows.Add(new object[] { candle.Time, candle.Open, candle.High, candle.Low, candle.Close, candle.Volume, candle.NextTime});
                }

                string sql = $"INSERT OR REPLACE INTO {QuoteIdentifier(marketTableName)} VALUES (?, ?, ?, ?, ?, ?, ?)";
                // The type names are given in the same order as the VALUES placeholders and the
                // table columns.
                string[] paramTypes = { "long", "decimal", "decimal", "decimal", "decimal", "decimal", "long" };
                dbStorageService.ExecuteNonQueryWithParameters(sql, paramTypes, rows);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"Error updating candles cache");
                throw;
            }
        }

        #region Private methods
        /// <summary>
        /// The name joins the exchange display name, base symbol, quote symbol and resolution with
        /// underscores, giving for example Exch_AAA_BBB_60 for a market with base AAA, quote BBB
        /// and resolution 60.
        /// </summary>
        private string GetTableName(ExchangeBase exchange, Market market, string resolution) => $"{exchange.GetDisplayName()}_{market.BaseSymbol}_{market.QuoteSymbol}_{resolution}";

        /// <summary>
        /// The name is wrapped in double quotes and any embedded quote is doubled, so a"b becomes
        /// "a""b", which lets the name hold characters such as spaces or dashes.
        /// </summary>
        private static string QuoteIdentifier(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        #endregion Private methods
    }
}
