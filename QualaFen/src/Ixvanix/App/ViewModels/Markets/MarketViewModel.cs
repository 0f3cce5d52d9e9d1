/*
 * Wraps one market model for display in lists. Id, symbols, Pair and Name are read through from
 * whichever Market is current, and ExchangeName comes from the exchange view model. Ticker, coin
 * info, favourite, dimmed and resolution state raise change notifications. Update and UpdateTicker
 * replace the model or ticker and raise only the Model or Ticker notification, so bindings to Id,
 * Name and the other read-through properties get no separate notice.
 */
using Ixvanix.App.ViewModels.Exchanges;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.AssetInfo;
using GalaSoft.MvvmLight;

namespace Ixvanix.App.ViewModels.Markets
{
    /// <summary>
    /// A market of an exchange as the lists show it: the model, its latest ticker, coin info and favourite flag.
    /// </summary>
    public class MarketViewModel : ViewModelBase
    {
        private CoinInfo _coinInfo;
        private bool _isFavorite;
        private bool _isDimmed;
        private string _resolution;

        public MarketViewModel(Market model, ExchangeViewModel exchange)
        {
            Model = model;
            Exchange = exchange;
        }

        public Market Model { get; private set; }
        public ExchangeViewModel Exchange { get; }
        /// <summary>
        /// Starts as an empty ticker rather than null, so code reading Ticker members before the
        /// first update still has an object.
        /// </summary>
        public MarketTicker Ticker { get; private set; } = new MarketTicker();
        public string Id => Model.Id;
        public string ExchangeId => Model.ExchangeId;
        /// <summary>
        /// Null when the view model was built without an exchange.
        /// </summary>
        public string ExchangeName => Exchange?.Title;
        public string BaseCurrency => Model.BaseSymbol;
        public string QuoteCurrency => Model.QuoteSymbol;
        public string Pair => Model.Symbol;
        /// <summary>
        /// Base "BTC" and quote "USDT" give "BTC/USDT", which is also what ToString returns.
        /// </summary>
        public string Name => Model.BaseSymbol + "/" + Model.QuoteSymbol;

        public CoinInfo CoinInfo
        {
            get => _coinInfo;
            set => Set(ref _coinInfo, value);
        }

        public bool IsFavorite
        {
            get => _isFavorite;
            set => Set(ref _isFavorite, value);
        }

        public bool IsDimmed
        {
            get => _isDimmed;
            set => Set(ref _isDimmed, value);
        }

        public string Resolution
        {
            get => _resolution;
            set => Set(ref _resolution, value);
        }

        public void Update(Market model)
        {
            Model = model;
            RaisePropertyChanged(nameof(Model));
        }

        public void UpdateTicker(MarketTicker ticker)
        {
            // A null ticker is ignored, keeping the previous one and raising no notification.
            if (ticker == null) return;
            Ticker = ticker;
            RaisePropertyChanged(nameof(Ticker));
        }

        public override string ToString() => Name;
    }
}
