/*
 * Answers MediatR ticker queries and commands by passing the exchange id, and any symbols, to the
 * ticker service. Only GetTickersQuery first resolves the exchange through the exchange service
 * and returns null for an unknown id. The other handlers pass the id straight through without
 * checking that the exchange exists. Command handlers await the service call and then return
 * Unit.Value, MediatR's empty response, so a sender's await finishes only after the service call
 * completes.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Models.Models;
using Ixvanix.Requests.Models.Exchanges;
using Ixvanix.Services.Exchanges.Services;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Services.Exchanges.Handlers
{
    public class TickersRequestHandlers : BaseRequestHandler,
        IRequestHandler<GetTickersQuery, List<MarketTicker>>,
        IRequestHandler<HasTickersQuery, bool>,
        IRequestHandler<GetTickerQuery, MarketTicker>,
        IRequestHandler<WaitForTickersToLoadCommand>,
        IRequestHandler<RegisterForTickerStreamCommand>,
        IRequestHandler<UnregisterFromTickerStreamCommand>
    {
        private readonly IExchangeService exchangeService;
        private readonly ITickerService tickerService;

        public TickersRequestHandlers(IExchangeService exchangeService, 
                                      ITickerService tickerService, 
                                      ILogger<TickersRequestHandlers> logger) : base(logger)
        {
            this.exchangeService = exchangeService;
            this.tickerService = tickerService;
        }

        public async Task<List<MarketTicker>> Handle(GetTickersQuery request, CancellationToken cancellationToken)
        {
            var exchange = await exchangeService.Get(request.ExchangeId);

            // A missing exchange yields null rather than an exception or a list, so callers must
            // null-check the result.
            if (exchange == null)
                return null;

            return await tickerService.GetTickers(exchange);
        }
        
        /// <summary>
        /// The service task is returned without an exchange lookup, so an unknown id goes directly
        /// to the ticker service.
        /// </summary>
        public Task<bool> Handle(HasTickersQuery request, CancellationToken cancellationToken)
        {
            return tickerService.HasTickers(request.ExchangeId);
        }
        
        public Task<MarketTicker> Handle(GetTickerQuery request, CancellationToken cancellationToken)
        {
            // The quote symbol is passed before the base symbol; swapping the request fields here
            // would ask for a different pair.
            return tickerService.GetTicker(request.ExchangeId, request.QuoteSymbol, request.BaseSymbol);
        }
        
        public async Task<Unit> Handle(WaitForTickersToLoadCommand request, CancellationToken cancellationToken)
        {
            // The command completes only once the service's wait finishes.
            await tickerService.WaitForTheTickersToLoad(request.ExchangeId);
            
            return Unit.Value;
        }

        public async Task<Unit> Handle(RegisterForTickerStreamCommand request, CancellationToken cancellationToken)
        {
            // Registration is forwarded by exchange id alone; UnregisterFromTickerStreamCommand
            // below undoes it for the same id.
            await tickerService.RegisterForTickerStream(request.ExchangeId);
            
            return Unit.Value;
        }

        public async Task<Unit> Handle(UnregisterFromTickerStreamCommand request, CancellationToken cancellationToken)
        {
            await tickerService.UnregisterFromTickerStream(request.ExchangeId);
            
            return Unit.Value;
        }
    }
}
