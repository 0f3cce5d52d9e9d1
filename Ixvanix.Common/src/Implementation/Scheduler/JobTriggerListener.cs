/*
 * Quartz trigger listener whose only effect is an information log naming the job when a trigger
 * misfires; it never vetoes a run.
 */
using Microsoft.Extensions.Logging;
using Quartz;
using System.Threading;
using System.Threading.Tasks;

namespace Ixvanix.Common.Implementation.Scheduler
{
    public class JobTriggerListener : ITriggerListener
    {
        public JobTriggerListener()
        {

        }

        /// <summary>
        /// Assigned after construction; TriggerMisfired uses it without a null check, so a misfire
        /// throws if it is unset.
        /// </summary>
        public ILogger<JobTriggerListener> Logger { get; set; }

        /// <summary>
        /// Quartz tells registered listeners apart by this name.
        /// </summary>
        public string Name => nameof(JobTriggerListener);

        public Task TriggerComplete(ITrigger trigger, IJobExecutionContext context, SchedulerInstruction triggerInstructionCode, CancellationToken cancellationToken = default)
        {
            return Task.CompletedTask;
        }

        public Task TriggerFired(ITrigger trigger, IJobExecutionContext context, CancellationToken cancellationToken = default)
        {
            return Task.CompletedTask;
        }

        public Task TriggerMisfired(ITrigger trigger, CancellationToken cancellationToken = default)
        {
            Logger.LogInformation("Trigger misfired, {Job}", trigger.JobKey.Name);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Returning false lets every fired job run; returning true would cancel that execution.
        /// </summary>
        public Task<bool> VetoJobExecution(ITrigger trigger, IJobExecutionContext context, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(false);
        }
    }
}
