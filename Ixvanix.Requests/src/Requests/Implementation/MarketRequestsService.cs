/*
 * Wraps market operations for an exchange: listing markets, fetching one, waiting until markets
 * are loaded, subscribing to and unsubscribing from candle updates, and reading candle history.
 * Each method returns the task from the mediator directly, so completion and errors depend on the
 * matching handler.
 */
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Requests.Models.Markets;
using MediatR;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class MarketRequestsService : RequestServiceBase, IMarketRequestsService
    {
        public MarketRequestsService(IMediator mediator) : base(mediator)
        {
        }

        public Task<List<Market>> GetMarkets(string exchangeId)
        {
            return Mediator.Send(new GetMarketsQuery(exchangeId));
        }

        public Task<Market> GetMarket(string marketId, string exchangeId)
        {
            // marketId is passed before exchangeId, the same order as this method's own
            // parameters.
            return Mediator.Send(new GetMarketQuery(marketId, exchangeId));
        }

        public Task WaitForTheMarketsToLoad(string exchangeId)
        {
            // The returned task completes when the handler for the wait command finishes.
            return Mediator.Send(new WaitForTheMarketsToLoadCommand(exchangeId));
        }

        /// <summary>
        /// Unregistering and registering are separate commands, and each takes the same market and
        /// resolution pair.
        /// </summary>
        public Task UnRegisterFromCandleUpdates(Market market, string resolution)
        {
            return Mediator.Send(new UnRegisterFromCandleUpdatesCommand(market, resolution));
        }

        public Task RegisterForCandleUpdates(Market market, string resolution)
        {
            return Mediator.Send(new RegisterForCandleUpdatesCommand(market, resolution));
        }

        public Task<List<CandleInfo>> GetBars(Market market, long from, long to, string resolution)
        {
            // from and to are passed to the query unchanged, so the candle query handler sets
            // their unit and their bounds.
            return Mediator.Send(new GetCandlesQuery(market, from, to, resolution));
        }

        public Task<List<CandleInfo>> GetLastNBars(Market market, long count, string resolution)
        {
            // count is a long that is passed unchanged to GetLastNCandlesQuery along with the
            // market and the resolution.
            return Mediator.Send(new GetLastNCandlesQuery(market, count, resolution));
        }
    }
}
