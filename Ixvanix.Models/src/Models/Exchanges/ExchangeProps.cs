/*
 * Capability flags for an exchange, which callers read to decide which order, ticker and
 * market-data features to use. Create() returns a preset with most capabilities enabled. Plain
 * construction leaves every flag false and MarketOrderSupport at the enum's default value. Each
 * Create call returns a new instance, so a caller can change one exchange's flags without
 * affecting another's.
 */
namespace Ixvanix.Models.Models.Exchanges
{
    public class ExchangeProps
    {
        #region Properties

        private bool _inOrderAssetsAvailable;
        private bool _gettingAllOpenOrdersSupported;
        private bool _splitsBaseAndQuoteSymbol;
        private bool _cancellingAllOrdersSupported;
        private bool _cancellingOrdersOnMarketSupported;
        private bool _RequiresMarketsToGetTickers;
        private bool _has24HrPriceChangeInfo;
        /// <summary>
        /// Unlike the other fields, this is an enum, not a bool, so it can describe degrees of
        /// market-order support rather than just yes or no.
        /// </summary>
        private MarketOrderSupportMode _marketOrderSupport;
        private bool _setPricePrecisionInfoMarketData;
        private bool _webSocketKlinesUpdates;

        #endregion

        #region Public Methods

        public bool InOrderAssetsAvailable
        {
            get => _inOrderAssetsAvailable;
            set => _inOrderAssetsAvailable = value;
        }

        public bool GettingAllOpenOrdersSupported
        {
            get => _gettingAllOpenOrdersSupported;
            set => _gettingAllOpenOrdersSupported = value;
        }

        public bool SplitsBaseAndQuoteSymbol
        {
            get => _splitsBaseAndQuoteSymbol;
            set => _splitsBaseAndQuoteSymbol = value;
        }

        public bool CancellingAllOrdersSupported
        {
            get => _cancellingAllOrdersSupported;
            set => _cancellingAllOrdersSupported = value;
        }

        public bool CancellingOrdersOnMarketSupported
        {
            get => _cancellingOrdersOnMarketSupported;
            set => _cancellingOrdersOnMarketSupported = value;
        }

        public bool RequiresMarketsToGetTickers
        {
            get => _RequiresMarketsToGetTickers;
            set => _RequiresMarketsToGetTickers = value;
        }

        public bool Has24HrPriceChangeInfo
        {
            get => _has24HrPriceChangeInfo;
            set => _has24HrPriceChangeInfo = value;
        }

        public MarketOrderSupportMode MarketOrderSupport
        {
            get => _marketOrderSupport;
            set => _marketOrderSupport = value;
        }

        public bool SetPricePrecisionInfoMarketData
        {
            get => _setPricePrecisionInfoMarketData;
            set => _setPricePrecisionInfoMarketData = value;
        }

        public bool WebSocketKlinesUpdates
        {
            get => _webSocketKlinesUpdates;
            set => _webSocketKlinesUpdates = value;
        }

        /// <summary>
        /// Create does not set this one, so it stays false unless a caller turns it on.
        /// </summary>
        public bool HasAllMarketTickerStream { get; set; }
        #endregion

        #region Static

        /// <summary>
        /// Explicitly sets RequiresMarketsToGetTickers and SetPricePrecisionInfoMarketData to
        /// false, the same as their defaults. The result differs from new ExchangeProps() by eight
        /// enabled flags and Full market-order support.
        /// </summary>
        public static ExchangeProps Create()
        {
            return new ExchangeProps
            {
                GettingAllOpenOrdersSupported = true,
                InOrderAssetsAvailable = true,
                SplitsBaseAndQuoteSymbol = true,
                CancellingAllOrdersSupported = true,
                CancellingOrdersOnMarketSupported = true,
                RequiresMarketsToGetTickers = false,
                Has24HrPriceChangeInfo = true,
                SetPricePrecisionInfoMarketData = false,
                WebSocketKlinesUpdates = true,
                MarketOrderSupport = MarketOrderSupportMode.Full
            };
        }

        #endregion
    }
}
