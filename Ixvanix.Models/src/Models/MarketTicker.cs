/*
 * A price snapshot for one market. Nullable figures stay null when the source gives none, and
 * Market turns those nulls into zero.
 */
using System;

namespace Ixvanix.Models.Models
{
    [Serializable]
    public class MarketTicker
    {
        public MarketTicker()
        {
            // Stamps local time at construction, so UpdateTime reflects when this object was
            // created unless it is set afterwards.
            UpdateTime = DateTime.Now;
        }

        public string ExchangeId { get; set; }
        public string MarketId { get; set; }
        public string Symbol => BaseSymbol + QuoteSymbol;
        public string RawSymbol { get; set; }
        public decimal? Change { get; set; }
        public decimal? Volume { get; set; }
        public decimal? Low { get; set; }
        public decimal? High { get; set; }
        public decimal? Price { get; set; }
        public string QuoteSymbol { get; set; }
        public string BaseSymbol { get; set; }
        public DateTime UpdateTime { get; set; }
    }
}
