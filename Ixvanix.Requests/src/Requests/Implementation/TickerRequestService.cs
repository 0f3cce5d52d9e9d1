/*
 * Ticker requests sent through MediatR. Each method builds one query or command for an exchange
 * and returns the mediator's task, covering lookups, stream registration, and waiting until the
 * tickers are loaded.
 */
using Ixvanix.Models.Models;
using Ixvanix.Requests.Models.Exchanges;
using MediatR;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class TickerRequestService : RequestServiceBase, ITickerRequestService
    {
        public TickerRequestService(IMediator mediator) : base(mediator)
        {
        }

        public Task<List<MarketTicker>> GetAll(string exchangeId) => Mediator.Send(new GetTickersQuery(exchangeId));

        // Callers pass quote before base; GetTickerQuery takes base before quote.
        public Task<MarketTicker> Get(string exchangeId, string quoteSymbol, string baseSymbol) =>
            Mediator.Send(new GetTickerQuery(exchangeId, baseSymbol, quoteSymbol));

        /// <summary>
        /// Registering and unregistering are separate commands; pairing them for each exchange is
        /// left to the caller.
        /// </summary>
        public Task RegisterForTickerStream(string exchangeId) => Mediator.Send(new RegisterForTickerStreamCommand(exchangeId));

        public Task UnregisterFromTickerStream(string exchangeId) => Mediator.Send(new UnregisterFromTickerStreamCommand(exchangeId));

        /// <summary>
        /// The waiting is done by awaiting the returned task; this method itself does not block.
        /// </summary>
        public Task WaitForTheTickersToLoad(string exchangeId) => Mediator.Send(new WaitForTickersToLoadCommand(exchangeId));
    }
}
