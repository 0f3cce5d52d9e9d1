/*
 * Defines the nine Quick Chart screens and turns a preset code into a filtered, sorted list of
 * markets. A caller takes the codes from GetPresets and passes one, with the full market list and
 * the screener settings, to GetResults, which sends it to one private screen per code. Most
 * screens first drop markets whose Base equals the settings' base currency or whose Quote contains
 * it. Several then also require a 24-hour change above 5% for a USD base and 1% otherwise. Small
 * private holder classes pair each market with a computed score, so it can be sorted and then
 * projected back to the market.
 */
using System.Collections.Generic;
using System.Linq;

using Ixvanix.Common.Localization;

using Ixvanix.Models.Models;
using Ixvanix.Models.Settings;

namespace Ixvanix.Services.Markets.Misc
{
    #region supporting classes

    public static class QuickChartPresets
    {
        /// <summary>
        /// Builds a new list on every call, with each Name passed through Loc.Get. Each Code is one
        /// of the values GetResults switches on, and Requires24HrChange is true only for the
        /// gainers, losers and movers presets.
        /// </summary>
        public static List<ScreenerPreset> GetPresets()
        {
            return new List<ScreenerPreset>
            {
                new ScreenerPreset
                {
                    Name = Loc.Get("Quick Chart - Biggest Gainers"),
					Code = "BIGGEST_GAINERS",
                    IconName = "ArrowOutwardRounded",
                    Requires24HrChange = true
                },
                new ScreenerPreset
                {
                    Name = Loc.Get("Quick Chart - Biggest Losers"),
					Code = "BIGGEST_LOSERS",
                    IconName = "ArrowDownwardRounded",
                    Requires24HrChange = true
                },
                new ScreenerPreset
                {
                    Name = Loc.Get("Quick Chart - Biggest Movers"),
					Code = "BIGGEST_MOVERS",
                    IconName = "ArrowUpwardRounded",
                    Requires24HrChange = true
                },
                new ScreenerPreset
                {
                    Name = Loc.Get("Quick Chart - Most Volatile"),
					Code = "MOST_VOLATILE_ASSETS",
                    IconName = "MultipleStopRounded",
                    Requires24HrChange = false
                },
                new ScreenerPreset
                {
                    Name = Loc.Get("Quick Chart - Closest to 0%"),
					Code = "CLOSEST_TO_ZERO",
                    IconName = "NearMeRounded",
                    Requires24HrChange = false
                },
                new ScreenerPreset
                {
                    Name = Loc.Get("Quick Chart - Closest to 100%"),
					Code="CLOSEST_TO_ONE_HUNDRED",
                    IconName = "CenterFocusStrongRounded",
                    Requires24HrChange = false,
                },
                new ScreenerPreset
                {
                    Name = Loc.Get("Quick Chart - Narrowest Ranges"),
					Code = "NARROWEST_RANGES_TARGET_BELOW",
                    IconName = "UnfoldLessRounded",
                    Requires24HrChange = false
                },
                new ScreenerPreset
                {
                    Name = Loc.Get("Quick Chart - Widest Ranges"),
					Code = "WIDEST_RANGES_TARGET_BELOW",
                    IconName = "UnfoldMoreRounded",
                    Requires24HrChange = false
                },
				new ScreenerPreset
				{
					Name = Loc.Get("Quick Chart - 3x Daily Leveraged"),
					Code = "3_DAY",
                    IconName = "BubbleChartRounded",
                    Requires24HrChange = false
                }
            };
        }

        /// <summary>
        /// Returns a new list for every known code. An unknown or null code falls to the default
        /// branch, which hands back the caller's own markets list, unfiltered and unsorted, so
        /// changes to that result also change the input.
        /// </summary>
        public static List<Market> GetResults(string presetCode, List<Market> markets, SettingsScreener settings)
        {
            List<Market> results;

            switch (presetCode)
            {
                case "BIGGEST_GAINERS":
                    results = GetBiggestGainers(markets, settings);
                    break;
                case "BIGGEST_LOSERS":
                    results = GetBiggestLosers(markets, settings);
                    break;
                case "BIGGEST_MOVERS":
                    results = GetBiggestMovers(markets, settings);
                    break;
                // Uses GetThreeXLeveragedMarkets, which ignores settings and base-currency
                // filtering.
                case "3_DAY":
                    results = GetThreeXLeveragedMarkets(markets);
                    break;
                case "MOST_VOLATILE_ASSETS":
                    results = GetMostVolatile(markets, settings);
                    break;
                case "CLOSEST_TO_ZERO":
                    results = GetClosestToZero(markets, settings);
                    break;
                case "CLOSEST_TO_ONE_HUNDRED":
                    results = GetClosestToOneHundred(markets, settings);
                    break;
                case "NARROWEST_RANGES_TARGET_BELOW":
                    results = GetNarrowestRangesTargetBelow(markets, settings);
                    break;
                case "WIDEST_RANGES_TARGET_BELOW":
                    results = GetWidestRangesTargetBelow(markets, settings);
                    break;
                default:
                    results = markets;
                    break;
            }

            return results;
        }

        private static List<Market> GetBiggestGainers(List<Market> markets, SettingsScreener settings)
        {

            // Change24Hrs is read as a percentage: dividing by 100 gives a fraction that is
            // compared with 0.05 for a USD base and 0.01 otherwise. A change of 3 passes for EUR
            // (0.03 > 0.01) but not for USD; the largest gain comes first.
            return markets.Where(m =>
                m.Base != settings.BaseCurrency &&
                !m.Quote.Contains(settings.BaseCurrency) && 
                m.Change24Hrs / 100 > (settings.BaseCurrency == "USD" ? 0.05m : 0.01m)
                ).OrderByDescending(m => m.Change24Hrs).ToList();
        }

        private static List<Market> GetBiggestLosers(List<Market> markets, SettingsScreener settings)
        {
            // Mirror of the gainers screen with the threshold negated: a change of -6 gives -0.06,
            // below -0.05, so it qualifies even for USD. Ordering is ascending, so the steepest
            // fall comes first.
            return markets.Where(m =>
                m.Base != settings.BaseCurrency &&
                !m.Quote.Contains(settings.BaseCurrency) &&
                m.Change24Hrs / 100 < -(settings.BaseCurrency == "USD" ? 0.05m : 0.01m)
            ).OrderBy(m => m.Change24Hrs).ToList();
        }

        /// <summary>
        /// Gainers' threshold applied to the absolute change, so rises and falls both qualify;
        /// the largest move comes first.
        /// </summary>
        private static List<Market> GetBiggestMovers(List<Market> markets, SettingsScreener settings)
        {
            // AbsoluteChg24Hrs goes through the same division by 100, so a value of 2 (0.02)
            // passes for a non-USD base but not for USD.
            return markets.Where(m =>
                m.Base != settings.BaseCurrency &&
                !m.Quote.Contains(settings.BaseCurrency) &&
                m.AbsoluteChg24Hrs / 100 > (settings.BaseCurrency == "USD" ? 0.05m : 0.01m)).OrderByDescending(m => m.AbsoluteChg24Hrs).ToList();
        }

        private static List<Market> GetThreeXLeveragedMarkets(List<Market> markets)
        {
            // Keeps markets whose Quote is exactly "3x" and whose Id does not contain "3x_", with
            // the highest 24-hour change first; both string checks are case-sensitive.
            return markets.Where(m => m.Quote == "3x" && !m.Id.Contains("3x_")).OrderByDescending(m => m.Change24Hrs).ToList();
        }

        private static List<Market> GetHighestVolume(List<Market> markets)
        {
            return markets.Where(m => m.Volume > 0).OrderByDescending(m => m.Volume).ToList();
        }

        private static List<Market> GetMostVolatile(List<Market> markets, SettingsScreener settings)
        {
            // Uses the gainers' filter, so only rising markets past the threshold are scored.
            // Volatility is AbsoluteChg24Hrs divided by PercentMove24Hrs, for example 4 / 2 = 2. A
            // zero PercentMove24Hrs yields 0 instead of a division error, and the later filter
            // keeps only positive scores, which drops those markets and any with a negative ratio.
            return markets
                // filter out based on popular currencies
                .Where(m =>
                    m.Base != settings.BaseCurrency &&
                    !m.Quote.Contains(settings.BaseCurrency) &&
                    m.Change24Hrs / 100 > (settings.BaseCurrency == "USD" ? 0.05m : 0.01m)
                )
                // determine the trading volatility
                .Select(m => new MarketVolatility
                {
                    Market = m,
                    Volatility = m.PercentMove24Hrs != 0 ?
                        m.AbsoluteChg24Hrs / m.PercentMove24Hrs : 0m
                })
                .Where(v => v.Volatility > 0)
                // order by volatility
                .OrderByDescending(v => v.Volatility)
                .Select(v => v.Market)
                .ToList();
        }

        private static List<Market> GetClosestToZero(List<Market> markets, SettingsScreener settings)
        {
            // Also limited to rising markets past the gainers' threshold. Distance places Last
            // within the day's range as a fraction from the low: High 10, Low 8 and Last 8.5 give
            // 0.5 / 2 = 0.25. A flat range, which would divide by zero, counts as the midpoint
            // 0.5. The ascending sort puts markets trading nearest their low first.
            return markets
                .Where(m =>
                m.Base != settings.BaseCurrency &&
                !m.Quote.Contains(settings.BaseCurrency) && 
                m.Change24Hrs / 100 > (settings.BaseCurrency == "USD" ? 0.05m : 0.01m))
                .Select(m => new MarketDistanceInfo
                {
                    Market = m,
                    Distance = m.High - m.Low != 0 ?
                        (m.Last - m.Low) / (m.High - m.Low) :
                        0.5m,
                    Range = m.High - m.Low
                })
                .OrderBy(m => m.Distance)
                .Select(m => m.Market)
                .ToList();
        }

        private static List<Market> GetClosestToOneHundred(List<Market> markets, SettingsScreener settings)
        {
            // Same as the closest-to-zero screen but measured from the high. With High 10, Low 8
            // and Last 8.5 the distance is 1.5 / 2 = 0.75, so markets trading nearest their high
            // sort first.
            return markets
                .Where(m =>
                m.Base != settings.BaseCurrency &&
                !m.Quote.Contains(settings.BaseCurrency) &&
                m.Change24Hrs / 100 > (settings.BaseCurrency == "USD" ? 0.05m : 0.01m))
                .Select(m => new MarketDistanceInfo
                {
                    Market = m,
                    Distance = m.High - m.Low != 0 ?
                        (m.High - m.Last) / (m.High - m.Low) :
                        0.5m,
                    Range = m.High - m.Low
                })
                .OrderBy(m => m.Distance)
                .Select(m => m.Market)
                .ToList();
        }

        private static List<Market> GetNarrowestRangesTargetBelow(List<Market> markets, SettingsScreener settings)
        {
            // Only the base-currency filter applies, with no change threshold. Markets are ranked
            // by AbsoluteChg24Hrs, largest first, and the High minus Low range only breaks ties,
            // narrowest first. Full ties keep their input order.
            return markets
                .Where(m =>
                m.Base != settings.BaseCurrency &&
                !m.Quote.Contains(settings.BaseCurrency))
                .Select(m => new MarketRangeInfo
                {
                    Market = m,
                    AbsChange = m.AbsoluteChg24Hrs,
                    Range = m.High - m.Low
                })
                .OrderByDescending(m => m.AbsChange)
                .ThenBy(m => m.Range)
                .Select(m => m.Market)
                .ToList();
        }

        /// <summary>
        /// Same filter as the narrowest screen; widest High minus Low first.
        /// </summary>
        private static List<Market> GetWidestRangesTargetBelow(List<Market> markets, SettingsScreener settings)
        {
            // Sorts on the range alone, without the absolute-change key used by the narrowest
            // screen, so equal ranges keep their input order.
            return markets
                .Where(m =>
                m.Base != settings.BaseCurrency &&
                !m.Quote.Contains(settings.BaseCurrency))
                .OrderByDescending(m => m.High - m.Low)
                .ToList();
        }

        /// <summary>
        /// Pairs a market with its volatility ratio, so GetMostVolatile can filter and sort on the
        /// ratio and then return the markets.
        /// </summary>
        private class MarketVolatility
        {
            public Market Market { get; set; }

            public decimal Volatility { get; set; }
        }

        /// <summary>
        /// Holds a market's position within its daily range for the two closest-to screens, which
        /// sort on Distance.
        /// </summary>
        private class MarketDistanceInfo
        {
            public Market Market { get; set; }

            public decimal Distance { get; set; }

            public decimal Range { get; set; }
        }

        /// <summary>
        /// Sort keys for the narrowest-range screen: the absolute 24-hour change first, then the
        /// range.
        /// </summary>
        private class MarketRangeInfo
        {
            public Market Market { get; set; }
            public decimal AbsChange { get; set; }
            public decimal Range { get; set; }
        }

        #endregion
    }
}
