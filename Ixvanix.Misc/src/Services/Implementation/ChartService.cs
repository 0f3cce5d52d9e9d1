/*
 * Looks up the chart resolutions that a given exchange supports.
 */
using Ixvanix.Common;
using Ixvanix.Common.SDK;
using Ixvanix.Requests.Requests;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Models.Models;

namespace Ixvanix.Misc.Services.Implementation
{
    public class ChartService : IChartService
    {
        private readonly IApiProvider apiProvider;
        private readonly IExchangeRequestsService exchangeRequests;

        public ChartService(
            IApiProvider apiProvider,
            IExchangeRequestsService exchangeRequests
        )
        {
            this.apiProvider = apiProvider;
            this.exchangeRequests = exchangeRequests;
        }

        /// <summary>
        /// Fetches the exchange record by id and asks the API provider for that exchange's market
        /// data API. It then returns the Resolutions list from the API's candle properties, and
        /// nothing is cached in this class.
        /// </summary>
        public async Task<List<ChartResolution>> GetResolutions(string exchangeId)
        {
            var exchange = await exchangeRequests.Get(exchangeId);

            return apiProvider.Get<IMarketDataApi>(exchange).GetCandlesProps().Resolutions;
        }
    }
}
