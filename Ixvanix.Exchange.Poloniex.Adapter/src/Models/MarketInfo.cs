/*
 * Json.NET shapes for market and 24-hour ticker entries. Prices, minimums and amounts arrive as
 * strings, while the start time and the scales are numbers.
 */
namespace Ixvanix.Exchange.Poloniex.Models
{
    /// <summary>
    /// One entry of GET /markets; names match the JSON fields case-insensitively.
    /// </summary>
    internal class MarketInfo
    {
        public string Symbol { get; set; }
        public string BaseCurrencyName { get; set; }
        public string QuoteCurrencyName { get; set; }
        public string State { get; set; }
        public long VisibleStartTime { get; set; }
        /// <summary>
        /// Stays null when an entry has no such object, so readers must check it before reading the
        /// limits.
        /// </summary>
        public SymbolTradeLimit SymbolTradeLimit { get; set; }
    }

    /// <summary>
    /// Per-market trade limits; the two minimums stay strings, keeping their exact text until
    /// parsed.
    /// </summary>
    internal class SymbolTradeLimit
    {
        public int PriceScale { get; set; }
        public int QuantityScale { get; set; }
        public string MinQuantity { get; set; }
        public string MinAmount { get; set; }
    }

    /// <summary>
    /// One entry of GET /markets/ticker24h.
    /// </summary>
    internal class TickerInfo
    {
        public string Symbol { get; set; }
        /// <summary>
        /// All ticker values are strings and need parsing before any comparison or arithmetic.
        /// </summary>
        public string Close { get; set; }
        public string High { get; set; }
        public string Low { get; set; }
        public string Amount { get; set; }
        public string DailyChange { get; set; }
    }
}
