/*
 * Handles the command that refreshes market limits from a batch of tickers for one exchange. It
 * passes the exchange id and ticker collection to IMarketLimitsService and returns Unit once the
 * update finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using Ixvanix.Common;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Requests.Models;
using Ixvanix.Requests.Models.Markets;
using Ixvanix.Requests.Notifications.Exchanges;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.Markets.Extensions;
using Ixvanix.Services.Markets.Models;
using Ixvanix.Services.Markets.Services;

namespace Ixvanix.Services.Markets.Handlers
{
    public class MarketLimitsRequestHandlers : BaseRequestHandler,
        IRequestHandler<UpdateMarketLimitsFromTickersCommand>
    {
        private readonly IMarketLimitsService _marketLimitsService;
        public MarketLimitsRequestHandlers(
            IMarketLimitsService marketLimitsService,
            ILogger<MarketRequestHandlers> logger) : base(logger)
        {
            this._marketLimitsService = marketLimitsService;
        }

        /// <summary>
        /// Awaiting means the MediatR send completes only after the service has finished with the
        /// tickers, and any exception from the update reaches the sender.
        /// </summary>
        public async Task<Unit> Handle(UpdateMarketLimitsFromTickersCommand request, CancellationToken cancellationToken)
        {
            await _marketLimitsService.UpdateFromTickers(request.ExchangeId, request.Tickers);
            return Unit.Value;
        }
    }
}
