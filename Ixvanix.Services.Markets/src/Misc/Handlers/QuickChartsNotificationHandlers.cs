/*
 * Keeps quick charts in step with exchange notifications published through MediatR. TickersUpdated
 * asks the service to update the charts of that exchange. ExchangeRemoved deletes every quick
 * chart whose ExchangeId matches the removed exchange, one after another.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Requests.Notifications.Exchanges;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Services.Markets.Services;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Misc.Handlers
{
    public class QuickChartsNotificationHandlers : BaseRequestHandler, INotificationHandler<TickersUpdated>, INotificationHandler<ExchangeRemoved>
    {
        private readonly IQuickChartsService _quickChartsService;

        public QuickChartsNotificationHandlers(IQuickChartsService quickChartsService, ILogger<QuickChartsNotificationHandlers> logger) : base(logger)
        {
            _quickChartsService = quickChartsService;
        }

        public Task Handle(TickersUpdated notification, CancellationToken cancellationToken)
        {
            return _quickChartsService.Update(notification.ExchangeId);
        }

        public async Task Handle(ExchangeRemoved notification, CancellationToken cancellationToken)
        {
            // Loads every quick chart and filters here by each chart's exchange.
            var quickCharts = await _quickChartsService.GetAll(null);
            // ToList runs the filter once, so the list of matches is fixed before any Remove call
            // starts.
            var chartsToDelete = quickCharts.Where(x => x.ExchangeId == notification.ExchangeId).ToList();
            foreach (var item in chartsToDelete)
            {
                // Charts are removed one at a time by TickerId. If a Remove throws, the loop ends
                // and any later matching charts are left in place.
                await _quickChartsService.Remove(item.TickerId);
            }
        }
    }
}
