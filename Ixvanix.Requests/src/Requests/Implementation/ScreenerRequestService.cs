/*
 * Screener requests sent through MediatR. Each method wraps its arguments in a query object and
 * returns the mediator's task, so the work is done by whichever handler is registered for that
 * query.
 */
using Ixvanix.Models.Models;
using Ixvanix.Requests.Models.Exchanges;
using Ixvanix.Requests.Models.WatchItems;
using MediatR;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class ScreenerRequestService : RequestServiceBase, IScreenerRequestService
    {
        public ScreenerRequestService(IMediator mediator) : base(mediator)
        {
        }

        /// <summary>
        /// The exchange, quote and preset arguments are copied into the query unchanged; nothing is
        /// checked here.
        /// </summary>
        public Task<List<Market>> GetMarkets(string exchangeId, string quoteSymbol, string presetCode) =>
            Mediator.Send(new GetScreenerMarketsQuery { ExchangeId = exchangeId, QuoteSymbol = quoteSymbol, PresetCode = presetCode });

        /// <summary>
        /// Same pattern without a preset: only the exchange and quote go into the query.
        /// </summary>
        public Task<List<ScreenerPreset>> GetPresets(string exchangeId, string quoteSymbol) =>
            Mediator.Send(new GetScreenerPresetsQuery { ExchangeId = exchangeId, QuoteSymbol = quoteSymbol });

        /// <summary>
        /// Whether tickers are loaded for the exchange; the caller then asks for them.
        /// </summary>
        public Task<bool> HasItems(string exchangeId) => Mediator.Send(new HasTickersQuery(exchangeId));
    }
}
