/*
 * A Quartz scheduled job that refreshes tickers for a single exchange, whose id is carried in
 * UpdateTickersJobParameters. Each run looks the exchange up again. If the exchange no longer
 * exists, the run does nothing, so a job left scheduled after its exchange is gone skips the
 * update.
 */
using System.Threading.Tasks;
using Ixvanix.Common.Jobs;
using Ixvanix.Services.Exchanges.Services;
using Microsoft.Extensions.Logging;
using Quartz;

namespace Ixvanix.Services.Exchanges.Jobs
{
    public class UpdateTickersJob : BaseScheduledJob<UpdateTickersJobParameters>
    {
        private readonly IExchangeService exchangeService;
        private readonly ITickerService tickerService;
        
        public UpdateTickersJob(IExchangeService exchangeService,
                                ITickerService tickerService,
                                ILogger<UpdateTickersJob> logger) : base(logger)
        {
            this.exchangeService = exchangeService;
            this.tickerService = tickerService;
        }

        protected override async Task Execute(UpdateTickersJobParameters data, IJobExecutionContext context)
        {
            var exchange = await exchangeService.Get(data.ExchangeId);

            if (exchange != null)
                await tickerService.UpdateTickers(exchange);
        }
    }
    
    public class UpdateTickersJobParameters : BaseScheduledJobParameters
    {
        /// <summary>
        /// Identifies the exchange to look up on each run.
        /// </summary>
        public string ExchangeId { get; set; }
    }
}
