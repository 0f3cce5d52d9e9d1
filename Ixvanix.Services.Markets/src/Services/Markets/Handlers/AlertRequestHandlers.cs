/*
 * Routes alert queries and commands arriving through MediatR to IAlertService, with one Handle
 * overload per request type. Each handler awaits a single service call and returns either the
 * service's result or Unit.Value. The class holds no state beyond the injected service, so
 * requests can arrive in any order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Requests.Models.Alerts;
using Ixvanix.Services.Markets.Services;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Services.Markets.Handlers
{
    /// <summary>
    /// Each command is listed under both its one-argument and its Unit-returning interface, and a
    /// single Task&lt;Unit&gt; Handle per command serves both listings.
    /// </summary>
    public class AlertRequestHandlers : BaseRequestHandler,
        IRequestHandler<GetAllAlertsQuery, List<Alert>>,
        IRequestHandler<GetAlertQuery, Alert>,
        IRequestHandler<CreateAlertCommand>,
        IRequestHandler<CreateAlertCommand, Unit>,
        IRequestHandler<RemoveAlertCommand>,
        IRequestHandler<RemoveAlertCommand, Unit>,
        IRequestHandler<ReactivateAlertCommand>,
        IRequestHandler<ReactivateAlertCommand, Unit>,
        IRequestHandler<ClearTriggeredAlertsCommand>,
        IRequestHandler<ClearTriggeredAlertsCommand, Unit>
    {
        private readonly IAlertService _alertService;

        public AlertRequestHandlers(ILogger<AlertRequestHandlers> logger, IAlertService alertService) : base(logger)
        {
            _alertService = alertService;
        }

        public async Task<List<Alert>> Handle(GetAllAlertsQuery request, CancellationToken cancellationToken)
        {
            // A null or empty MarketId falls through to the unfiltered GetAll, which returns
            // alerts for every market rather than none.
            if (!string.IsNullOrEmpty(request.MarketId))
            {
                return await _alertService.GetAll(request.MarketId);
            }

            return await _alertService.GetAll();
        }

        public async Task<Unit> Handle(CreateAlertCommand request, CancellationToken cancellationToken)
        {
            // MarketId and ExchangeId come from the command itself and are passed as separate
            // arguments next to the alert body.
            await _alertService.Create(request.MarketId, request.ExchangeId, request.Alert);

            // Unit.Value tells the sender the command finished; there is no result to return.
            return Unit.Value;
        }

        public async Task<Unit> Handle(RemoveAlertCommand request, CancellationToken cancellationToken)
        {
            await _alertService.Remove(request.AlertId);

            return Unit.Value;
        }

        public async Task<Alert> Handle(GetAlertQuery request, CancellationToken cancellationToken)
        {
            // The alert is returned exactly as the service yields it, with no check or mapping
            // here.
            return await _alertService.Get(request.AlertId);
        }

        public async Task<Unit> Handle(ReactivateAlertCommand request, CancellationToken cancellationToken)
        {
            await _alertService.Reactivate(request.AlertId);

            return Unit.Value;
        }

        public async Task<Unit> Handle(ClearTriggeredAlertsCommand request, CancellationToken cancellationToken)
        {
            // No field of the command is passed on, because the service call takes no arguments.
            await _alertService.ClearTriggered();

            return Unit.Value;
        }
    }
}
