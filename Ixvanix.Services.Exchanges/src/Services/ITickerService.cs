/*
 * Declares the ticker operations that TickerService implements: scheduling updates per exchange,
 * loading and reading tickers, waiting for them, and joining or leaving an exchange's ticker
 * stream.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Services.Exchanges.Services
{
    public interface ITickerService
    {
        Task Init(string exchangeId);
        Task UpdateTickers(ExchangeBase exchange);
        Task<List<MarketTicker>> GetTickers(ExchangeBase exchange);
        /// <summary>
        /// The quote symbol comes before the base symbol here.
        /// </summary>
        Task<MarketTicker> GetTicker(string exchangeId, string quoteSymbol, string baseSymbol);
        Task<bool> HasTickers(string exchangeId);
        Task WaitForTheTickersToLoad(string exchangeId);
        Task RegisterForTickerStream(string exchangeId);
        Task UnregisterFromTickerStream(string exchangeId);
    }
}
