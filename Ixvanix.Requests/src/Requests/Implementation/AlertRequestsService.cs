/*
 * Forwards alert operations to MediatR. Each method wraps its arguments in a command or query
 * object and returns the task from Mediator.Send without awaiting it, so results and exceptions
 * reach the caller only when that task is awaited. The only state held is the mediator kept by the
 * base class.
 */
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Requests.Models.Alerts;
using MediatR;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class AlertRequestsService : RequestServiceBase, IAlertRequestsService
    {
        public AlertRequestsService(IMediator mediator) : base(mediator)
        {
        }

        /// <summary>
        /// The arguments reach the command in the order exchangeId, marketId, which is the reverse
        /// of this method's parameter order.
        /// </summary>
        public Task Create(string marketId, string exchangeId, Alert alert)
        {
            return Mediator.Send(new CreateAlertCommand(exchangeId, marketId, alert));
        }

        public Task<List<Alert>> GetAll()
        {
            return Mediator.Send(new GetAllAlertsQuery());
        }

        /// <summary>
        /// This overload filters by MarketId, while the parameterless GetAll sends the query with
        /// MarketId left unset.
        /// </summary>
        public Task<List<Alert>> GetAll(string marketId)
        {
            return Mediator.Send(new GetAllAlertsQuery
            {
                MarketId = marketId
            });
        }

        public Task<Alert> Get(string alertId)
        {
            return Mediator.Send(new GetAlertQuery
            {
                AlertId = alertId
            });
        }

        public Task Remove(string alertId)
        {
            return Mediator.Send(new RemoveAlertCommand(alertId));
        }

        public Task Reactivate(string alertId)
        {
            return Mediator.Send(new ReactivateAlertCommand(alertId));
        }

        public Task ClearTriggered()
        {
            return Mediator.Send(new ClearTriggeredAlertsCommand());
        }
    }
}
