using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Common.SDK
{
    /// <summary>
    /// Provides Exchange data
    /// </summary>
    public interface IExchangeDataApi : IExchangeBaseApi
    {
        /// <summary>
        /// Gets the markets information.
        /// </summary>
        Task<List<Market>> GetMarkets();

        /// <summary>
        /// Gets all tickers.
        /// </summary>
        Task<List<MarketTicker>> GetAllTickers(List<Market> markets);

        /// <summary>
        /// Gets the props.
        /// </summary>
        Task<ExchangeProps> GetProps();
    }
}
