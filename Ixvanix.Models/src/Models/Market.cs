/*
 * A trading pair on one exchange, identified by a hash of its symbols and exchange id. It carries
 * optional limits and the latest ticker, and exposes ticker figures as non-null decimals for
 * screening.
 */
using Ixvanix.Models.Utils;
using System;
using Newtonsoft.Json;

namespace Ixvanix.Models.Models
{
    [Serializable]
    public class Market
    {
        #region Public Methods

        public Market(string baseSymbol, string quoteSymbol, string exchangeId)
        {
            BaseSymbol = baseSymbol;
            QuoteSymbol = quoteSymbol;
            ExchangeId = exchangeId;
            // Id is computed once here. A subclass that changes BaseSymbol, QuoteSymbol or
            // ExchangeId later through the protected setters leaves Id unchanged.
            Id = Utils.Utils.CalculateMd5Hash(BaseSymbol + QuoteSymbol + ExchangeId);
        }

        public string Id { get; }
        public string ExchangeId { get; protected set; }
        public string BaseSymbol { get; protected set; }
        public string QuoteSymbol { get; protected set; }
        public string Symbol => BaseSymbol + QuoteSymbol;
        public string OriginalSymbol => OriginalBaseSymbol + OriginalQuoteSymbol;

        private string _originalBaseSymbol;
        private string _originalQuoteSymbol;

        public string OriginalBaseSymbol
        {
            // Falls back to BaseSymbol while unset. Assigning null restores that fallback, so
            // OriginalSymbol equals Symbol unless an original form is set.
            get => _originalBaseSymbol ?? BaseSymbol;
            set => _originalBaseSymbol = value;
        }

        public string OriginalQuoteSymbol
        {
            get => _originalQuoteSymbol ?? QuoteSymbol;
            set => _originalQuoteSymbol = value;
        }

        /// <summary>
        /// The exchange's own pair key, where its ticker keys follow neither symbol form.
        /// </summary>
        public string RawSymbol { get; set; }
        public MarketLimitsInfo Limits { get; set; }
        public MarketTicker Ticker { get; set; }

        // The ticker's 24 h figures as the screener presets read them; zero where the ticker gives none.
        [JsonIgnore] public string Base => BaseSymbol;
        [JsonIgnore] public string Quote => QuoteSymbol;
        /// <summary>
        /// A missing ticker or a null field reads as 0, so screening code never sees null.
        /// </summary>
        [JsonIgnore] public decimal Last => Ticker?.Price ?? 0;
        [JsonIgnore] public decimal High => Ticker?.High ?? 0;
        [JsonIgnore] public decimal Low => Ticker?.Low ?? 0;
        [JsonIgnore] public decimal Volume => Ticker?.Volume ?? 0;
        [JsonIgnore] public decimal Change24Hrs => Ticker?.Change ?? 0;
        [JsonIgnore] public decimal AbsoluteChg24Hrs => Math.Abs(Change24Hrs);
        /// <summary>
        /// This is the high-low range as a percentage of Low, not the price change. For example,
        /// High 110 and Low 100 give (110 - 100) / 100 * 100 = 10. A Low of 0, including the
        /// no-ticker case, returns 0 instead of dividing by zero.
        /// </summary>
        [JsonIgnore] public decimal PercentMove24Hrs => Low != 0 ? (High - Low) / Low * 100 : 0;

        #endregion

        #region Overrides of Object

        public override string ToString()
        {
            return Symbol;
        }

        #endregion
    }
}
