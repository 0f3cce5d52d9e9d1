/*
 * Quartz job listener that ignores the before-run and veto events and logs the base exception of
 * any job that ended with an error.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using System.Threading;
using System.Threading.Tasks;

namespace Ixvanix.Common.Implementation.Scheduler
{
    public class JobListener : IJobListener
    {

        public JobListener()
        {

        }

        /// <summary>
        /// Assigned after construction; JobWasExecuted calls it without a null check, so a failing
        /// job throws if it is unset.
        /// </summary>
        public ILogger<JobListener> Logger { get; set; }

        public string Name => nameof(JobListener);

        public Task JobExecutionVetoed(IJobExecutionContext context, CancellationToken cancellationToken = new CancellationToken())
        {
            return Task.CompletedTask;
        }

        public Task JobToBeExecuted(IJobExecutionContext context, CancellationToken cancellationToken = default)
        {
            return Task.CompletedTask;
        }

        public Task JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException, CancellationToken cancellationToken = new CancellationToken())
        {
            if (jobException != null)
            {
                // GetBaseException unwraps nested exceptions, so the log shows the root cause
                // rather than the outer Quartz wrapper.
                Logger.LogError(jobException.GetBaseException(), "Job was not successfully executed.");
            }

            return Task.CompletedTask;
        }
    }
}
