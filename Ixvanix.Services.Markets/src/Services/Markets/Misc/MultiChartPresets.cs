/*
 * Turns a preset code and a list of markets into the list of charts to show, each chart being a
 * market paired with a resolution string. GetPresets supplies the codes, localized names and
 * descriptions a caller can offer, and GetResults dispatches on the same code to one private
 * builder per preset. Each builder first keeps markets that pass IsChartMarket and then drops
 * those IsStableCoinChartMarket flags, so only pairs that move in price are charted. When no
 * resolution is given, the builders fall back to "1D", except the biggest-markets preset, which
 * uses its own fixed set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models;
using Ixvanix.Models.Utils;
using Loc = Ixvanix.Common.Localization.Loc;

namespace Ixvanix.Services.Markets.Misc
{
    public static class MultiChartPresets
    {
        #region Preset Definitions

        /// <summary>
        /// Builds a new list on each call, so Loc.Get runs again each time and callers may change
        /// the result freely.
        /// </summary>
        public static List<ChartsPreset> GetPresets()
        {
            return new List<ChartsPreset>
            {
                new ChartsPreset
                {
                    // These codes must match the switch in GetResults exactly and
                    // case-sensitively; an unmatched code there yields an empty list.
                    Code = "ten_biggest_markets",
                    Name = Loc.Get(Keys.ChartPresetTenBiggestMarketsName),
                    Description = Loc.Get(Keys.ChartPresetTenBiggestMarketsDescription),
                    Requires24hrChangeInfo = false
                },
                new ChartsPreset
                {
                    Code = "top_bitcoin_markets",
                    Name = Loc.Get(Keys.ChartPresetTopBitcoinMarketsName),
                    Description = Loc.Get(Keys.ChartPresetTopBitcoinMarketsDescription),
                    Requires24hrChangeInfo = false
                },
                new ChartsPreset
                {
                    Code = "ten_most_traded_coins",
                    Name = Loc.Get(Keys.ChartPresetTenMostTradedCoinsName),
                    Description = Loc.Get(Keys.ChartPresetTenMostTradedCoinsDescription),
                    Requires24hrChangeInfo = false
                },
                new ChartsPreset
                {
                    Code = "ten_most_traded_quote_coins",
                    Name = Loc.Get(Keys.ChartPresetTenMostTradedQuoteCoinsName),
                    Description = Loc.Get(Keys.ChartPresetTenMostTradedQuoteCoinsDescription),
                    Requires24hrChangeInfo = false
                },
                new ChartsPreset
                {
                    Code = "ten_most_popular_markets",
                    Name = Loc.Get(Keys.ChartPresetTenMostPopularMarketsName),
                    Description = Loc.Get(Keys.ChartPresetTenMostPopularMarketsDescription),
                    Requires24hrChangeInfo = false
                },
                new ChartsPreset
                {
                    Code = "biggest_movers",
                    Name = Loc.Get(Keys.ChartPresetBiggestMoversName),
                    Description = Loc.Get(Keys.ChartPresetBiggestMoversDescription),
                    Requires24hrChangeInfo = true
                }
            };
        }

        /// <summary>
        /// Returns an empty list when markets is null or empty, or when presetCode matches no
        /// preset, so callers never receive null.
        /// </summary>
        public static List<MultiChartItem> GetResults(string presetCode, List<Market> markets, string resolution = null)
        {
            if (markets == null || markets.Count == 0)
            {
                return new List<MultiChartItem>();
            }

            // Normalize resolution parameter (convert empty or whitespace to null for default)
            if (string.IsNullOrWhiteSpace(resolution))
            {
                // Blank input such as "  " is treated as no resolution, so the "1D" defaults still
                // apply.
                resolution = null;
            }

            // The preset names say "ten", but every builder except ten_biggest_markets stops at
            // six charts, and ten_biggest_markets returns one market at six resolutions.
            return presetCode switch
            {
                "ten_biggest_markets" => GetTenBiggestMarkets(markets),
                "top_bitcoin_markets" => GetTopBitcoinMarkets(markets, resolution),
                "ten_most_traded_coins" => GetTenMostTradedCoins(markets, resolution),
                "ten_most_traded_quote_coins" => GetTenMostTradedQuoteCoins(markets, resolution),
                "ten_most_popular_markets" => GetTenMostPopularMarkets(markets, resolution),
                "biggest_movers" => GetBiggestMovers(markets, resolution),
                _ => new List<MultiChartItem>()
            };
        }

        #endregion

        #region Preset Implementations

        /// <summary>
        /// Preset 1: Ten Biggest Markets
        /// One chart per resolution for the main asset on base currency
        /// </summary>
        private static List<MultiChartItem> GetTenBiggestMarkets(List<Market> markets)
        {
            // The list stays empty if the input has no qualifying XEC/XEC market.
            var results = new List<MultiChartItem>();
            
            // Find XEC/XEC market (main asset on base currency)
            var xecXecMarket = markets.Where(IsChartMarket)
                .FirstOrDefault(m => !IsStableCoinChartMarket(m) &&
                                     m.BaseSymbol == "XEC" &&
                                     m.QuoteSymbol == "XEC");

            if (xecXecMarket == null)
            {
                return results;
            }

            // The order of this array is the order of the charts, and the resolution argument from
            // GetResults is not used here.
            var resolutions = new[] { "60", "240", "1D", "1W", "1M", "15" };
            foreach (var chartResolution in resolutions)
            {
                results.Add(new MultiChartItem
                {
                    MarketId = xecXecMarket.Id,
                    Market = xecXecMarket,
                    Resolution = chartResolution
                });
            }
            
            return results;
        }

        /// <summary>
        /// Preset 2: Top Bitcoin Markets
        /// Maximum 6 charts: Bitcoin/Bitcoin + up to 5 markets where Bitcoin is quote currency
        /// </summary>
        private static List<MultiChartItem> GetTopBitcoinMarkets(List<Market> markets, string resolution = null)
        {
            var results = new List<MultiChartItem>();
            
            // For example, a null resolution gives six charts at "1D", while "240" gives the same
            // markets at "240".
            var selectedResolution = resolution ?? "1D"; // Default to 1D
            
            // Find BTC/BTC market
            var btcBtcMarket = markets.Where(IsChartMarket)
                .FirstOrDefault(m => !IsStableCoinChartMarket(m) &&
                                     m.BaseSymbol == "BTC" &&
                                     m.QuoteSymbol == "BTC");

            // A missing BTC/BTC market only drops this first chart; the quote markets below are
            // still added, so the result can hold zero to six items.
            if (btcBtcMarket != null)
            {
                results.Add(new MultiChartItem
                {
                    MarketId = btcBtcMarket.Id,
                    Market = btcBtcMarket,
                    Resolution = selectedResolution
                });
            }

            // Markets where Bitcoin is quote (max 5 additional)
            var baseSymbols = new[] { "ETH", "XRP", "LTC", "BCH", "ADA" };
            // Results keep the order of the input list rather than the order of baseSymbols, and
            // Take(5) cuts off after the first five matches, so duplicate pairs in the input can
            // use up slots.
            var topMarkets = markets.Where(IsChartMarket)
                .Where(m => 
                    !IsStableCoinChartMarket(m) &&
                    m.QuoteSymbol == "BTC" &&
                    baseSymbols.Contains(m.BaseSymbol))
                .Take(5);

            foreach (var market in topMarkets)
            {
                results.Add(new MultiChartItem
                {
                    MarketId = market.Id,
                    Market = market,
                    Resolution = selectedResolution
                });
            }
            
            return results;
        }

        /// <summary>
        /// Preset 3: Ten Most Traded Coins
        /// Maximum 6 charts from markets of the preset coins
        /// </summary>
        private static List<MultiChartItem> GetTenMostTradedCoins(List<Market> markets, string resolution)
        {
            // A market counts if its base is in it, whatever its quote.
            var presetBaseSymbols = new[] { "ETH", "XRP", "LTC", "BCH", "ADA", "DOT" };
            // Markets are taken in input order with no volume sort, so two markets with the same
            // base and different quotes, such as ETH/BTC and ETH/USDT, can both appear.
            var defaultResolution = resolution ?? "1D";

            return markets
                .Where(IsChartMarket)
                .Where(m => !IsStableCoinChartMarket(m) && presetBaseSymbols.Contains(m.BaseSymbol))
                .Take(6)
                .Select(m => new MultiChartItem
                {
                    MarketId = m.Id,
                    Market = m,
                    Resolution = defaultResolution
                })
                .ToList();
        }

        /// <summary>
        /// Preset 4: Ten Most Traded Quote Coins
        /// Maximum 6 charts from markets sorted by highest trading volume
        /// </summary>
        private static List<MultiChartItem> GetTenMostTradedQuoteCoins(List<Market> markets, string resolution)
        {
            var defaultResolution = resolution ?? "1D";

            // Markets with no ticker or a volume of zero or less are filtered out first, so a list
            // of markets without volume gives an empty result. The remaining markets are sorted
            // from highest volume down.
            return markets
                .Where(IsChartMarket)
                .Where(m => !IsStableCoinChartMarket(m) && (m.Ticker?.Volume ?? 0) > 0)
                .OrderByDescending(m => m.Ticker?.Volume ?? 0)
                .Take(6)
                .Select(m => new MultiChartItem
                {
                    MarketId = m.Id,
                    Market = m,
                    Resolution = defaultResolution
                })
                .ToList();
        }

        /// <summary>
        /// Preset 5: Ten Most Popular Markets
        /// Maximum 6 charts from markets sorted by highest volatility percentage
        /// </summary>
        private static List<MultiChartItem> GetTenMostPopularMarkets(List<Market> markets, string resolution)
        {
            var defaultResolution = resolution ?? "1D";

            // Volatility is the 24 hour range as a percent of the high: high 200 and low 150 give
            // (200 - 150) / 200 * 100 = 25. A missing or zero high gives 0, which avoids dividing
            // by zero. LINQ ordering is stable, so markets with equal volatility keep their input
            // order.
            return markets
                .Where(IsChartMarket)
                .Where(m => !IsStableCoinChartMarket(m))
                .Select(m => new MarketVolatility
                {
                    Market = m,
                    Volatility = (m.Ticker?.High ?? 0) > 0 ? 
                        ((m.Ticker?.High ?? 0) - (m.Ticker?.Low ?? 0)) / (m.Ticker?.High ?? 1) * 100 : 0
                })
                .OrderByDescending(x => x.Volatility)
                .Take(6)
                .Select(x => x.Market)
                .Select(m => new MultiChartItem
                {
                    MarketId = m.Id,
                    Market = m,
                    Resolution = defaultResolution
                })
                .ToList();
        }

        /// <summary>
        /// Preset 6: Biggest Movers
        /// Maximum 6 charts with the following filters:
        /// 1. Sort by highest 24 hour range (difference between 24 hour high and 24 hour low)
        /// 2. Then by 24 hour price change in absolute terms (positive or negative), largest first
        /// 3. Then by highest 24 hour volume
        /// </summary>
        private static List<MultiChartItem> GetBiggestMovers(List<Market> markets, string resolution)
        {
            // Only this builder filters on Ticker.Change, which fits GetPresets marking
            // biggest_movers as the one preset that requires 24hr change info.
            var defaultResolution = resolution ?? "1D";

            // Markets with 24hr change info
            return markets
                .Where(IsChartMarket)
                .Where(m => !IsStableCoinChartMarket(m) && m.Ticker?.Change != null)
                .Select(m => new MarketRangeInfo
                {
                    Market = m,
                    AbsChange = Math.Abs(m.Ticker?.Change ?? 0),
                    Range = (m.Ticker?.High ?? 0) - (m.Ticker?.Low ?? 0)
                })
                .OrderByDescending(x => x.Range)
                .ThenByDescending(x => x.AbsChange)
                .ThenByDescending(x => x.Market.Ticker?.Volume)
                .Take(6)
                .Select(x => x.Market)
                .Select(m => new MultiChartItem
                {
                    MarketId = m.Id,
                    Market = m,
                    Resolution = defaultResolution
                })
                .ToList();
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Rejects null markets, markets with a missing base or quote symbol, and pairs whose two
        /// sides are both stable coins. A pair with only one stable side still passes this check.
        /// </summary>
        private static bool IsChartMarket(Market market)
        {
            // This null check must run before IsStableCoinChartMarket, which reads
            // market.BaseSymbol without checking for null; every builder calls the filters in that
            // order.
            return market != null && 
                   !string.IsNullOrEmpty(market.BaseSymbol) &&
                   !string.IsNullOrEmpty(market.QuoteSymbol) &&
                   !(IsStableCoin(market.BaseSymbol) && IsStableCoin(market.QuoteSymbol));
        }

        private static bool IsStableCoin(string symbol)
        {
            return StableCoins.IsStableCoin(symbol);
        }

        private static bool IsStableCoinChartMarket(Market market)
        {
            // Ticker values are passed as nullable, so a market with no ticker reaches the check
            // with null high, low and change instead of throwing.
            return StableCoins.IsLikelyStableCoin(market.BaseSymbol, market.Ticker?.High, market.Ticker?.Low, market.Ticker?.Change);
        }

        // Helper classes for ordering intermediate data
        private class MarketVolatility
        {
            public Market Market { get; set; }
            /// <summary>
            /// A percentage of the 24 hour high, used only as a sort key and never returned.
            /// </summary>
            public decimal Volatility { get; set; }
        }

        /// <summary>
        /// Holds the three sort keys for GetBiggestMovers so each is computed once per market, not
        /// on every comparison.
        /// </summary>
        private class MarketRangeInfo
        {
            public Market Market { get; set; }
            public decimal AbsChange { get; set; }
            /// <summary>
            /// High minus low, with a missing high or low counted as 0.
            /// </summary>
            public decimal Range { get; set; }
        }

        #endregion
    }
}
