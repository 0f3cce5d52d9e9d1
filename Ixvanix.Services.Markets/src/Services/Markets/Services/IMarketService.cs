/*
 * Declares market lookups by id or symbol, updating and removal per exchange, start-up
 * initialization, and a call to make sure an exchange's markets are loaded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Services.Markets.Services
{
    public interface IMarketService
    {
        Task<List<Market>> GetMarkets(string exchangeId);
        Task<Market> GetMarket(string exchangeId, string marketId);
        Task<Market> GetMarketBySymbol(string exchangeId, string symbol);
        Task UpdateMarkets(ExchangeBase exchange);
        Task RemoveMarkets(string exchangeId);
        Task InitializeMarketsIfNeeded();
        Task EnsureMarketsLoaded(string exchangeId);
    }
}
