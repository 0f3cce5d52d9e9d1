/*
 * Adds scheduler helpers that start and stop a recurring ticker-update job for one exchange, keyed
 * by a job id built from the exchange id.
 */
using System.Threading.Tasks;

using Ixvanix.Common;
using Ixvanix.Common.Jobs;
using Ixvanix.Services.Exchanges.Jobs;

namespace Ixvanix.Services.Exchanges.Extensions
{
    public static class SchedulerExtensions
    {
        public static async Task CreateUpdateTickersJob(this ISchedulerService scheduler, string exchangeId)
        {
            var jobParameters = new UpdateTickersJobParameters
            {
                IntervalInSeconds = 15,
                ExchangeId = exchangeId,
                JobId = Constants.UpdateTickersJobName + exchangeId
            };
            await scheduler.ScheduleJob(typeof(UpdateTickersJob), jobParameters);
        }

        public static async Task CancelUpdateTickersJob(this ISchedulerService scheduler, string exchangeId)
        {
            await scheduler.DeleteJob(Constants.UpdateTickersJobName + exchangeId);
        }
    }
}
