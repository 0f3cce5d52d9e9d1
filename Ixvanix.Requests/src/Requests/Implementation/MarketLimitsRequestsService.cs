/*
 * Passes a batch of market tickers for one exchange to the mediator so that the market-limits
 * command handler can update from them.
 */
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using Ixvanix.Requests.Models.Markets;
using MediatR;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class MarketLimitsRequestsService : RequestServiceBase, IMarketLimitsRequestsService
    {
        public MarketLimitsRequestsService(IMediator mediator) : base(mediator)
        {
        }

        /// <summary>
        /// No filtering or validation happens here, so an empty or null ticker list reaches the
        /// handler as given.
        /// </summary>
        public Task UpdateFromTickers(string exchangeId, List<MarketTicker> tickers)
        {
            return Mediator.Send(new UpdateMarketLimitsFromTickersCommand
            {
                ExchangeId = exchangeId,
                Tickers = tickers
            });
        }
    }
}
