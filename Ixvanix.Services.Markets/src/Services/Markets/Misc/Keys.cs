/*
 * Holds a name and a description constant for each of six multi-chart presets. The constant names
 * do not follow their texts, so look a preset up by its value.
 */
namespace Ixvanix.Services.Markets.Misc
{
    /// <summary>
    /// Localization keys of the multi-chart presets; like the quick-chart presets' keys, each is its
    /// English text.
    /// </summary>
    internal static class Keys
    {
        /// <summary>
        /// Its description is about one chart per resolution, not ten markets.
        /// </summary>
        public const string ChartPresetTenBiggestMarketsName = "Chart Preset - Ten Biggest Markets";
        public const string ChartPresetTenBiggestMarketsDescription = "One chart per resolution for the main asset";
        public const string ChartPresetTopBitcoinMarketsName = "Chart Preset - Top Bitcoin Markets";
        public const string ChartPresetTopBitcoinMarketsDescription = "Bitcoin and up to five markets quoted in Bitcoin";
        public const string ChartPresetTenMostTradedCoinsName = "Chart Preset - Most Traded Coins";
        public const string ChartPresetTenMostTradedCoinsDescription = "Up to six markets of the most traded coins";
        /// <summary>
        /// Despite "QuoteCoins" in the name, the text is about the markets with the highest trading
        /// volume.
        /// </summary>
        public const string ChartPresetTenMostTradedQuoteCoinsName = "Chart Preset - Highest Volume";
        public const string ChartPresetTenMostTradedQuoteCoinsDescription = "Up to six markets with the highest trading volume";
        /// <summary>
        /// Named for popular markets, but its text and description speak of the most volatile ones.
        /// </summary>
        public const string ChartPresetTenMostPopularMarketsName = "Chart Preset - Most Volatile";
        public const string ChartPresetTenMostPopularMarketsDescription = "Up to six markets with the widest 24 hour range";
        public const string ChartPresetBiggestMoversName = "Chart Preset - Biggest Movers";
        public const string ChartPresetBiggestMoversDescription = "Up to six markets ordered by 24 hour range, change and volume";
    }
}
