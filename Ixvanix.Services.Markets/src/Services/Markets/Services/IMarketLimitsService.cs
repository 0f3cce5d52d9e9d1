/*
 * Declares one operation: updating an exchange's market limits from its tickers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Models.Models;

namespace Ixvanix.Services.Markets.Services
{
    public interface IMarketLimitsService
    {
        Task UpdateFromTickers(string exchangeId, List<MarketTicker> tickers);
    }
}
