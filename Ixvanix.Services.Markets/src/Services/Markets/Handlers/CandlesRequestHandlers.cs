/*
 * Routes MediatR candle requests to ICandlesService. Two queries return candle lists, one for a
 * time range and one for the last N candles, and two commands add or remove update registrations
 * for a market and resolution. Each handler passes the request's fields straight through without
 * checking them, so empty or invalid input gets whatever the service does with it. The
 * initialization request completes at once without using the service.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using Ixvanix.Common;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Requests.Models.Markets;
using Ixvanix.Services.Markets.Models;
using Ixvanix.Services.Markets.Services;

namespace Ixvanix.Services.Markets.Handlers
{
    public class CandlesRequestHandlers : BaseRequestHandler,
        IRequestHandler<GetCandlesQuery, List<CandleInfo>>,
        IRequestHandler<GetLastNCandlesQuery, List<CandleInfo>>,
        IRequestHandler<InitializeCandlesServiceRequest>,
        IRequestHandler<RegisterForCandleUpdatesCommand>,
        IRequestHandler<UnRegisterFromCandleUpdatesCommand>
    {
        private readonly ICandlesService _candlesService;
        public CandlesRequestHandlers(
            ICandlesService candlesService,
            ILogger<CandlesRequestHandlers> logger) : base(logger)
        {
            this._candlesService = candlesService;
        }

        /// <summary>
        /// Returns the service's own task directly rather than awaiting it, so the caller gets the
        /// service's result list and any fault unchanged.
        /// </summary>
        public Task<List<CandleInfo>> Handle(GetCandlesQuery request, CancellationToken cancellationToken)
        {
            return _candlesService.GetCandles(request.Market, request.From, request.To, request.Resolution);
        }

        public Task<List<CandleInfo>> Handle(GetLastNCandlesQuery request, CancellationToken cancellationToken)
        {
            return _candlesService.GetLastNCandles(request.Market, request.Count, request.Resolution);
        }

        /// <summary>
        /// Completes synchronously with MediatR's cached Unit task and never calls the candles
        /// service.
        /// </summary>
        public Task<Unit> Handle(InitializeCandlesServiceRequest request, CancellationToken cancellationToken)
        {
            return Unit.Task;
        }

        /// <summary>
        /// Awaiting the registration lets an exception from the service fault this handler's task.
        /// Unit is returned because the command has no result.
        /// </summary>
        public async Task<Unit> Handle(RegisterForCandleUpdatesCommand request, CancellationToken cancellationToken)
        {
            await _candlesService.RegisterForUpdates(request.Market, request.Resolution);
            return Unit.Value;
        }

        public async Task<Unit> Handle(UnRegisterFromCandleUpdatesCommand request, CancellationToken cancellationToken)
        {
            await _candlesService.UnregisterFromUpdates(request.Market, request.Resolution);
            return Unit.Value;
        }
    }
}
