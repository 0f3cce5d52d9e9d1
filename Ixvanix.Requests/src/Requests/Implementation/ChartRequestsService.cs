/*
 * Fetches the chart resolutions available for one exchange by sending a GetChartResolutionsQuery
 * through the shared mediator and awaiting its list result.
 */
using Ixvanix.Models.Models;
using Ixvanix.Requests.Models.Chart;
using MediatR;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class ChartRequestsService : RequestServiceBase, IChartRequestsService
    {
        public ChartRequestsService(IMediator mediator) : base(mediator)
        {

        }

        public async Task<List<ChartResolution>> GetResolutions(string exchangeId)
        {
            return await Mediator.Send(new GetChartResolutionsQuery(exchangeId));
        }
    }
}
