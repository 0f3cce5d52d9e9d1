using System.Threading.Tasks;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.AssetInfo;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Notifications.WatchList;
using GalaSoft.MvvmLight;

namespace Ixvanix.App.ViewModels
{
    /// <summary>
    /// The <see cref="QuickChartsViewModel"/> class is the ViewModel for a single "quick chart" tile.
    /// It wraps a <see cref="QuickChartItem"/> model, exposes a display name computed from the
    /// market's currency symbols and resolution, and provides property-changed notification when
    /// the coin info is (re-)loaded.
    /// </summary>
    public class QuickChartsViewModel : ViewModelBase
    {
        #region fields

        private CoinInfo _coinInfo;
        private bool _isBusy;
        private readonly QuickChartItem _model;
        private readonly Market _market;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="QuickChartsViewModel"/> class.
        /// </summary>
        /// <param name="quickChartItem">The model that represents the chart item.</param>
        /// <param name="market">The market to which the chart item (coin) belongs.</param>
        public QuickChartsViewModel(QuickChartItem quickChartItem, Market market)
        {
            // Neither argument is checked for null; a null model fails later in the proxy
            // properties, not here.
            _model = quickChartItem;
            _market = market;
        }

        #endregion

        #region properties

        /// <summary>
        /// The underlying model for this tile.
        /// </summary>
        public QuickChartItem Model => _model;

        /// <summary>
        /// The market to which the tile (coin) belongs.
        /// </summary>
        public Market Market => _market;

        /// <summary>
        /// Combined "base/quote, resolution" display string.
        /// </summary>
        public string SymbolAndResolution => Model.BaseSymbol + "/" + Model.QuoteSymbol + ", " + ChartResolutionFormatter.ToChartInterval(Model.Resolution);

        /// <summary>
        /// The fetched <see cref="CoinInfo"/> for this tile, or <c>null</c> until populated.
        /// </summary>
        public CoinInfo CoinInfo
        {
            get { return _coinInfo; }
            set
            {
                _coinInfo = value;
                // Raised on every assignment, even when the same instance is set again, so a
                // reload always refreshes bindings.
                RaisePropertyChanged(nameof(CoinInfo));
            }
        }

        /// <summary>
        /// Indicates if there is any background operation running for this tile.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                // No equality check, so setting the same value still notifies the view.
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// The name of the exchange the underlying coin belongs to.
        /// </summary>
        public string ExchangeName => Model.ExchangeName;

        /// <summary>
        /// Gets the current price of this quick chart item.
        /// </summary>
        public decimal? Price => Model.Price;

        /// <summary>
        /// The resolution associated with this tile.
        /// </summary>
        public string Resolution => Model.Resolution;

        #endregion

        #region methods

        /// <summary>
        /// Updates the quick chart item with the current price and raises the property-changed
        /// notification for <see cref="Price"/> so that the view can refresh itself.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <returns>A <see cref="Task"/>.</returns>
        public Task Update(ScreenerChartItemUpdated info)
        {
            // The price lives on the shared model, so every reader of Model.Price sees the new
            // value, not only this tile; Price is a pass-through and would not refresh the view
            // without the explicit notification below.
            Model.Price = info.Price;
            RaisePropertyChanged(() => Price);
            // The update is synchronous; a completed task is returned only to satisfy callers that
            // await it.
            return Task.CompletedTask;
        }

        #endregion
    }
}
