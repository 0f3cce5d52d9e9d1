/*
 * Identifies a chart that can be opened quickly: which ticker, exchange and market, the symbols
 * and exchange name for display, an optional price, the bar resolution, and the dialog that owns
 * it. All values are set by callers, and none is derived.
 */
namespace Ixvanix.Models.Models.Misc
{
    public class QuickChartItem
    {
        private string _tickerId;
        private string _exchangeId;
        private string _marketId;
        private string _baseSymbol;
        private string _quoteSymbol;
        private string _exchangeName;
        /// <summary>
        /// Nullable, so an item can exist before any price is known.
        /// </summary>
        private decimal? _price;
        private string _resolution;
        /// <summary>
        /// Ties the item to the dialog that created it, so that dialog can find its own items.
        /// </summary>
        private string _ownerDialogId;

        public string TickerId
        {
            get => _tickerId;
            set => _tickerId = value;
        }

        public string ExchangeId
        {
            get => _exchangeId;
            set => _exchangeId = value;
        }

        public string MarketId
        {
            get => _marketId;
            set => _marketId = value;
        }

        public string BaseSymbol
        {
            get => _baseSymbol;
            set => _baseSymbol = value;
        }

        public string QuoteSymbol
        {
            get => _quoteSymbol;
            set => _quoteSymbol = value;
        }

        public string ExchangeName
        {
            get => _exchangeName;
            set => _exchangeName = value;
        }

        public decimal? Price
        {
            get => _price;
            set => _price = value;
        }

        public string Resolution
        {
            get => _resolution;
            set => _resolution = value;
        }

        public string OwnerDialogId
        {
            get => _ownerDialogId;
            set => _ownerDialogId = value;
        }
    }
}
