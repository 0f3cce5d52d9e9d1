/*
 * Static extension helpers for exchange data. They copy an object's JSON properties into Quartz
 * job data and convert between column-wise BarsData and per-candle CandleInfo lists. They check
 * that candle lists cover a time range without gaps, poll the cache until a prefix has entries,
 * and read the exchange name attribute for an account. The candle checks all measure bar length
 * through GetSingleBarSeconds, so they share its resolution format: a number with an optional day,
 * week or month suffix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common.Helpers;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Exchanges;
using EvtaRia.Misc;
using Newtonsoft.Json.Linq;
using Quartz;

namespace Ixvanix.Common.SDK
{
    public static class MiscExtensions
    {
        public static JobBuilder FillParameters(this JobBuilder jobBuilder, object obj)
        {
            // Serialises obj with Newtonsoft and stores each top-level property as a string entry,
            // so a nested object is stored as its JSON text.
            var props = JObject.FromObject(obj);
            foreach (var prop in props) 
                jobBuilder.UsingJobData(prop.Key, prop.Value.ToString());

            return jobBuilder;
        }

        public static string GetNativeResolution(this CandlesProps settings, string resolution)
        {
            // Matches the resolution exactly and returns null when it is not listed.
            var rs = settings.Resolutions.FirstOrDefault(x => x.Resolution == resolution);
            return rs?.OriginalResolution;
        }

        public static List<CandleInfo> ConvertToCandles(this BarsData barsData, Market market, string resolution)
        {
            // Builds one candle per Time entry and reads the other series at the same index, so
            // each of them must be at least as long as Time.
            return barsData.Time.Select((time, index) => new CandleInfo()
                {
                    Time = time.Value,
                    Open = barsData.Open[index],
                    High = barsData.High[index],
                    Low = barsData.Low[index],
                    Close = barsData.Close[index],
                    Volume = barsData.Volume[index]
                })
                .ToList();
        }

        public static bool IsCandlesComplete(List<CandleInfo> bars, long from, long to, string resolution)
        {
            // First and Last throw on an empty list. Example with resolution "60" (3600 seconds):
            // from 1000 and first candle 4000 give a gap of 3000, which is under 3600, so that end
            // counts as covered.
            var firstCandleTime = bars.First().Time;
            var lastCandleTime = bars.Last().Time;
            var singleBarSeconds = GetSingleBarSeconds(resolution);
            return (firstCandleTime - from < singleBarSeconds) && (to - lastCandleTime < singleBarSeconds);
        }

        public static bool IsCandlesContinuous(this List<CandleInfo> bars, string resolution)
        {
            // Lists of zero or one bar count as continuous.
            if (bars.Count > 1)
            {
                var singleBarSeconds = GetSingleBarSeconds(resolution);
                for (var i = 0; i < bars.Count; i++)
                {
                    var currentBar = bars[i];
                    var nextBar = bars.ElementAtOrDefault(i + 1);
                    if (nextBar == null)
                        break;

                    // Month lengths vary, so a monthly gap of 28 to 31 days passes; every other
                    // resolution needs exactly one bar length between neighbours.
                    if (resolution.EndsWith(Resolutions.Month))
                    {
                        if ((nextBar.Time - currentBar.Time >= TimeSpan.FromDays(28).TotalSeconds &&
                             nextBar.Time - currentBar.Time <= TimeSpan.FromDays(31).TotalSeconds))
                            continue;
                        return false;
                    }

                    if (nextBar.Time - currentBar.Time != singleBarSeconds)
                        return false;
                }
            }

            return true;
        }

        public static bool IsCandlesContinuous(this List<CandleInfo> candles)
        {
            for (var i = 0; i < candles.Count; i++)
            {
                var nextCandle = candles.ElementAtOrDefault(i + 1);
                if (nextCandle == null)
                    break;

                // Each candle's own NextTime must equal the following candle's Time; the
                // resolution is not consulted.
                if (candles[i].NextTime != nextCandle.Time)
                    return false;
            }

            return true;
        }

        public static BarsData ToBarsData(this List<CandleInfo> cachedBars)
        {
            var barsData = new BarsData();
            foreach (var cachedBar in cachedBars)
            {
                barsData.Open.Add(cachedBar.Open);
                barsData.High.Add(cachedBar.High);
                barsData.Low.Add(cachedBar.Low);
                barsData.Close.Add(cachedBar.Close);
                barsData.Volume.Add(cachedBar.Volume);
                barsData.Time.Add(cachedBar.Time);
            }

            // An empty input list yields empty series with status "no_data".
            if ((barsData?.Open.Count ?? 0) == 0)
                barsData.Status = "no_data";

            return barsData;
        }

        public static long GetSingleBarSeconds(this string resolution)
        {
            // Examples: "15" gives 15*60=900, "2D" gives 172800, "1W" gives 604800, and "1M" gives
            // 2678400 because a month is taken as 31 days. TrimEnd strips every trailing copy of
            // the unit letter, and int.Parse throws if the rest is not a number.
            double multiplier = TimeSpan.FromMinutes(1).TotalSeconds;
            if (resolution.EndsWith(Resolutions.Day))
            {
                resolution = resolution.TrimEnd('D');
                multiplier = TimeSpan.FromDays(1).TotalSeconds;
            }
            else if (resolution.EndsWith(Resolutions.Month))
            {
                resolution = resolution.TrimEnd('M');
                multiplier = TimeSpan.FromDays(31).TotalSeconds;
            }
            else if (resolution.EndsWith(Resolutions.Week))
            {
                resolution = resolution.TrimEnd('W');
                multiplier = TimeSpan.FromDays(7).TotalSeconds;
            }

            var result = int.Parse(resolution) * (multiplier);

            return (long)result;
        }

        /// <summary>
        /// Waits for updated.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        public static async Task WaitForUpdated(this ICacheService cacheService, string prefix, int maxWaitingTimeInSeconds = 30)
        {
            // First check, if it is initialized
            var isInitialized = cacheService.ExistsByPrefix(prefix);

            DateTime startTime = DateTime.Now;
            
            // Polls every 300 ms until entries appear or the elapsed time leaves the allowed
            // range. It returns without error on timeout, so callers cannot tell a timeout from
            // success.
            while (!isInitialized && (DateTime.Now - startTime).TotalSeconds.Between(0, maxWaitingTimeInSeconds))
            {
                await Task.Delay(300);
                isInitialized = cacheService.GetAllWithPrefix<object>(prefix).Any();
            }
        }
        public static string GetName(this ExchangeBase account)
        {
            // Reads the assembly-level attribute from the assembly that defines the account's
            // runtime type, so a subclass declared elsewhere reports that assembly's attribute, or
            // null if it has none.
            var type = account.GetType();
            var assembly = type.Assembly;
            var exchangeNameAttributes = assembly.GetCustomAttributes(typeof(ExchangeNameAttribute), false).OfType<ExchangeNameAttribute>();
            var exchangeNameAttribute = exchangeNameAttributes.FirstOrDefault();

            return exchangeNameAttribute?.Name;
        }

        public static string GetDisplayName(this ExchangeBase account)
        {
            var type = account.GetType();
            var assembly = type.Assembly;
            var exchangeNameAttributes = assembly.GetCustomAttributes(typeof(ExchangeNameAttribute), false).OfType<ExchangeNameAttribute>();
            var exchangeNameAttribute = exchangeNameAttributes.FirstOrDefault();

            return exchangeNameAttribute?.DisplayName;
        }/// <summary>
        /// Sets the updated.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        public static Task SetUpdated(this ICacheService cacheService, string prefix)
        {
            // The timestamp key is the prefix plus the updated postfix; with GetOrAdd, any
            // existing entry is left to that method's handling.
            cacheService.GetOrAdd(prefix + Resolutions.UpdatedPostfix, () => DateTime.Now);
            return Task.CompletedTask;
        }
        public static string GetSafeFilename(string filename)
        {
            try
            {
                // Example: "chart.json" becomes its MD5 hash plus ".json". If reading the
                // extension throws, only the hash is returned.
                var extension = Path.GetExtension(filename);
                return global::Ixvanix.Models.Utils.Utils.CalculateMd5Hash(filename) + extension;
            }
            catch (Exception)
            {
                return global::Ixvanix.Models.Utils.Utils.CalculateMd5Hash(filename);
            }
        }
    }
}
