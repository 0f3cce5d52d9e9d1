using System;
using System.Threading.Tasks;
using Ixvanix.Common.Jobs;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.Markets.Services;
using Microsoft.Extensions.Logging;
using Quartz;

namespace Ixvanix.Services.Markets.Jobs
{
    /// <summary>
    /// <para>
    /// <b>Job:</b> Update Markets
    /// </para>
    /// <para>
    /// This job scheduled job is responsible for updating the markets
    /// </para>
    /// </summary>
    public class UpdateMarketsJob : BaseScheduledJob<UpdateMarketsJobParameters>
    {
        #region Private Properties

        private readonly IExchangeRequestsService exchangeRequests;
        private readonly IMarketService marketService;

        #endregion

        #region Lifecycle

        /// <summary>
        /// <para>
        /// <b>Job:</b> Update Markets
        /// </para>
        /// <para>
        ///  This job scheduled job is responsible for updating the markets
        ///  </para>
        /// </summary>
        /// <param name="exchangeRequests">Exchange Requests</param>
        /// <param name="marketService">Market Service</param>
        /// <param name="logger">Logger</param>
        public UpdateMarketsJob(
            IExchangeRequestsService exchangeRequests,
            IMarketService marketService,
            ILogger<UpdateMarketsJob> logger) : base(logger)
        {
            this.exchangeRequests = exchangeRequests;
            this.marketService = marketService;
        }

        #endregion

        #region Main Methods

        /// <summary>
        /// Runs one refresh for the exchange named in the parameters; the exchange is looked up
        /// fresh on every run rather than cached between runs.
        /// </summary>
        protected override async Task Execute(UpdateMarketsJobParameters data, IJobExecutionContext context)
        {
            var exchange = await exchangeRequests.Get(data.ExchangeId);
            // A null exchange means it no longer exists, so the job cancels its own schedule
            // instead of failing on every later trigger.
            if (exchange == null)
            {
                await CancelJob();
                return;
            }

            // The rethrow keeps any update failure visible to the scheduler and base job
            // unchanged.
            try
            {
                await marketService.UpdateMarkets(exchange);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
