/*
 * Derives from BaseRequestHandler, passing the logger to its constructor, and keeps the injected
 * IMultiChartService in a read-only field.
 */
using Ixvanix.Common;
using Ixvanix.Misc.Services;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Misc.Handlers
{
    public class MultiChartsNotificationHandlers : BaseRequestHandler
    {
        private readonly IMultiChartService _multiChartService;

        public MultiChartsNotificationHandlers(IMultiChartService multiChartService, ILogger<MultiChartsNotificationHandlers> logger) : base(logger)
        {
            _multiChartService = multiChartService;
        }
    }
}
