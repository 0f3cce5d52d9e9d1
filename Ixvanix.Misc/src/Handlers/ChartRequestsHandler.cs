/*
 * Answers the chart resolution query by passing the request's exchange id to the chart service and
 * returning the service's list of resolutions.
 */
namespace Ixvanix.Misc.Handlers
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Ixvanix.Common;
    using Ixvanix.Misc.Services;
    using Ixvanix.Models.Models;
    using Ixvanix.Requests.Models.Chart;
    using MediatR;
    using Microsoft.Extensions.Logging;

    public class ChartRequestsHandler :
        BaseRequestHandler,
        IRequestHandler<GetChartResolutionsQuery, List<ChartResolution>>
    {
        private readonly IChartService chartService;

        public ChartRequestsHandler(ILogger<ChartRequestsHandler> logger, IChartService chartService)
            : base(logger)
        {
            this.chartService = chartService;
        }

        public Task<List<ChartResolution>> Handle(GetChartResolutionsQuery request, CancellationToken cancellationToken)
        {
            // The service's task is returned without being awaited, so its result or exception
            // reaches the caller directly. The cancellation token is not passed to the service.
            return this.chartService.GetResolutions(request.ExchangeId);
        }
    }
}
