/*
 * Keeps alerts in step with exchange events published through MediatR. Each tickers update
 * triggers a check of that exchange's alerts, and removing an exchange deletes its alerts one by
 * one.
 */
using Ixvanix.Common;
using Ixvanix.Requests.Notifications.Exchanges;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Services.Markets.Services;
using MediatR;
using Microsoft.Extensions.Logging;

using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Ixvanix.Services.Markets.Handlers
{
    public class AlertsNotificationHandlers : BaseRequestHandler,
        INotificationHandler<TickersUpdated>,
        INotificationHandler<ExchangeRemoved>
    {
        private readonly IAlertService _alertService;

        public AlertsNotificationHandlers(ILogger<AlertsNotificationHandlers> logger, IAlertService alertService) : base(logger)
        {
            _alertService = alertService;
        }

        public async Task Handle(TickersUpdated notification, CancellationToken cancellationToken)
        {
            // Only the exchange id is passed on; the updated tickers themselves are not given to
            // CheckAll.
            await _alertService.CheckAll(notification.ExchangeId);
        }
        public async Task Handle(ExchangeRemoved notification, CancellationToken cancellationToken)
        {
            var alerts = await _alertService.GetAll();

            // ToList fixes the set of matching alerts before any Remove is awaited, and each
            // removal finishes before the next starts; with no matches nothing is removed.
            foreach (var alert in alerts.Where(x => x.ExchangeId == notification.ExchangeId).ToList())
            {
                await _alertService.Remove(alert.Id);
            }
        }
    }
}
