using System.Threading.Tasks;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;

namespace Ixvanix.Common.SDK
{
    /// <summary>
    /// Provides any exchange information.
    /// </summary>
    public interface IMarketDataApi : IExchangeBaseApi
    {
        /// <summary>
        /// Gets the bars from the specified exchange.
        /// </summary>
        /// <param name="pair">The pair.</param>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <param name="resolution">The resolution.</param>
        Task<BarsData> GetBars(Market pair, long from, long to, string resolution);

        /// <summary>
        /// Subscribes for bars update using websocket.
        /// </summary>
        /// <param name="pair">The pair.</param>
        /// <param name="resolution">The resolution.</param>
        Task SubscribeForBarsUpdate(Market pair, string resolution);
        /// <summary>
        /// Unsubscribes for bars update.
        /// </summary>
        /// <param name="pair">The pair.</param>
        /// <param name="resolution">The resolution.</param>
        Task UnsubscribeFromBarsUpdate(Market pair, string resolution);

        /// <summary>
        /// Gets the candles summary.
        /// </summary>
        CandlesProps GetCandlesProps();
    }
}
