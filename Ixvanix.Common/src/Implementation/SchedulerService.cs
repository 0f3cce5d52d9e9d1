/*
 * Wraps a Quartz scheduler so callers can start and stop it, and list, delete, schedule or run
 * jobs identified by a JobId. Each job goes into Constants.JobGroup and its trigger into
 * Constants.TriggerGroup under the same name. Job data is copied from the parameters by
 * FillParameters. Start must succeed before Stop. Listeners are attached only on the start path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Implementation.Scheduler;
using Ixvanix.Common.Jobs;
using Ixvanix.Common.L10n.Generated;
using Ixvanix.Common.SDK;
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Impl.Matchers;

namespace Ixvanix.Common.Implementation;

public class SchedulerService : ISchedulerService
{
    private readonly IScheduler _scheduler;
    private readonly ILogger<SchedulerService> _logger;

    public SchedulerService(IScheduler scheduler, ILogger<SchedulerService> logger)
    {
        _scheduler = scheduler;
        _logger = logger;
    }

    /// <summary>
    /// The IsStarted check makes a second call throw before another job listener and trigger
    /// listener are added. The listeners are added only after the scheduler has started.
    /// </summary>
    public async Task Start()
    {
        if (_scheduler.IsStarted)
        {
            throw new Exception(Strings.SchedulerAlreadyRunningExceptionError);
        }

        await _scheduler.Start();

        _scheduler.ListenerManager.AddJobListener(new JobListener().BuildUp(false), Array.Empty<IMatcher<JobKey>>());
        _scheduler.ListenerManager.AddTriggerListener(new JobTriggerListener().BuildUp(false), Array.Empty<IMatcher<TriggerKey>>());
    }

    /// <summary>
    /// Both checks must pass. Calling this before Start, or after the scheduler is shut down,
    /// throws instead of reaching Shutdown.
    /// </summary>
    public async Task Stop()
    {
        if (!_scheduler.IsStarted)
        {
            throw new Exception(Strings.SchedulerNotRunningExceptionError);
        }

        if (_scheduler.IsShutdown)
        {
            throw new Exception(Strings.SchedulerShutdownExceptionError);
        }

        await _scheduler.Shutdown();
    }

    /// <summary>
    /// Walks every job group and reads each job's detail, but reports only the key name as Id. A
    /// scheduler with no groups yields an empty list.
    /// </summary>
    public async Task<List<ScheduledJobInfo>> GetJobs()
    {
        var allJobs = new List<ScheduledJobInfo>();

        foreach (var group in await _scheduler.GetJobGroupNames())
        {
            // GroupContains matches any group whose name contains this group's name, not only the
            // exact group.
            foreach (var jobKey in await _scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupContains(group)))
            {
                var job = await _scheduler.GetJobDetail(jobKey);

                allJobs.Add(new ScheduledJobInfo
                { 
                    Id = job.Key.Name
                });
            }
        }

        return allJobs;
    }

    /// <summary>
    /// Looks only in Constants.JobGroup, so jobs stored under other groups are not found. The
    /// result is false when no job with that key was deleted.
    /// </summary>
    public async Task<bool> DeleteJob(string jobId)
    {
        return await _scheduler.DeleteJob(new JobKey(jobId, Constants.JobGroup));
    }

    /// <summary>
    /// Removes all scheduling data through the scheduler without waiting for the returned task.
    /// </summary>
    public void Clear()
    {
        _scheduler.Clear();
    }

    public async Task ScheduleJob(Type type, BaseScheduledJobParameters parameters)
    {
        if (String.IsNullOrEmpty(parameters.JobId))
        {
            throw new Exception(Strings.SchedulerJobIdNotSetExceptionError);
        }

        // A null interval passes this check, because comparing null with 0 is false. Only zero or
        // negative values are rejected here.
        if (parameters.IntervalInSeconds <= 0)
        {
            throw new Exception(Strings.SchedulerNegativeOrZeroJobIntervalExceptionError);
        }

        var job = JobBuilder.Create(type)
            .WithIdentity(parameters.JobId, Constants.JobGroup)
            .FillParameters(parameters)
            .Build();

        var triggerBuilder = TriggerBuilder.Create()
            .WithIdentity(parameters.JobId, Constants.TriggerGroup)
            .WithPriority(parameters.Priority);

        // Interval wins over cron. With IntervalInSeconds 30, the job repeats every 30 seconds
        // forever and CronExpression is ignored. With neither set, the trigger has no schedule and
        // fires once.
        if (parameters.IntervalInSeconds != null)
        {
            triggerBuilder = triggerBuilder
                .WithSimpleSchedule(delegate (SimpleScheduleBuilder builder)
                {
                    builder.WithIntervalInSeconds(parameters.IntervalInSeconds.Value)
                        .RepeatForever();
                });
        }
        else if (!String.IsNullOrEmpty(parameters.CronExpression))
        {
            triggerBuilder = triggerBuilder.WithCronSchedule(parameters.CronExpression);
        }
        // StartNow makes the first firing immediate for every schedule type.
        var trigger = triggerBuilder.StartNow().Build();
        await _scheduler.ScheduleJob(job, trigger);

        _logger.LogInformation(Strings.SchedulerJobScheduledLog);
    }


    /// <summary>
    /// Uses the same job and trigger identity as ScheduleJob, but without an interval or cron
    /// schedule, so the job fires once right away. That is why no interval validation is needed.
    /// </summary>
    public async Task RunJob(Type type, BaseScheduledJobParameters parameters)
    {
        if (String.IsNullOrEmpty(parameters.JobId))
        {
            throw new Exception(Strings.SchedulerJobIdNotSetExceptionError);
        }

        var job = JobBuilder.Create(type)
            .WithIdentity(parameters.JobId, Constants.JobGroup)
            .FillParameters(parameters)
            .Build();

        var trigger = TriggerBuilder.Create()
            .WithIdentity(parameters.JobId, Constants.TriggerGroup)
            .WithPriority(parameters.Priority)
            .StartNow()
            .Build();
        await _scheduler.ScheduleJob(job, trigger);
        _logger.LogInformation(Strings.SchedulerJobRunLog);
    }

    /// <summary>
    /// Blocks on the group-name query and treats a scheduler with no job groups as empty.
    /// </summary>
    public bool IsEmpty()
    {
        return !_scheduler.GetJobGroupNames().Result.Any();
    }
}
