/*
 * Per-market trading limits and precisions. Every numeric field is nullable, so null means the
 * exchange gave no value for that limit, which is different from a limit of zero.
 */
using System;

namespace Ixvanix.Models.Models
{
    [Serializable]
    public class MarketLimitsInfo
    {
        public string Symbol { get; set; }
        public string BaseSymbol { get; set; }
        public string QuoteSymbol { get; set; }
        public decimal? MinLotSize { get; set; }
        public decimal? MaxLotSize { get; set; }
        public decimal? MinTradeSize { get; set; }
        public decimal? MaxTradeSize { get; set; }
        public decimal? MaxMarketLotSize { get; set; }
        public decimal? MinMarketLotSize { get; set; }
        public decimal? MinPrice { get; set; }
        public decimal? MaxPrice { get; set; }
        public int? PricePrecision { get; set; }
        public int? LotPrecision { get; set; }
    }
}
