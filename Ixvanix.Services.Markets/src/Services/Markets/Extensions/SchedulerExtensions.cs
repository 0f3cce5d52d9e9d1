/*
 * Asks the scheduler to run the markets-update job for one exchange, passing its parameters.
 */
using Ixvanix.Common;
using Ixvanix.Services.Markets.Jobs;
using System.Threading.Tasks;

namespace Ixvanix.Services.Markets.Extensions
{
    public static class SchedulerExtensions {

        public static async Task CreateUpdateMarketsJob(this ISchedulerService scheduler, string exchangeId)
        {
            var jobParameters = new UpdateMarketsJobParameters
            {
                ExchangeId = exchangeId,
                JobId = "UpdateMarketsJob-" + exchangeId,
            };
            await scheduler.RunJob(typeof(UpdateMarketsJob), jobParameters);

        }
    }
}
