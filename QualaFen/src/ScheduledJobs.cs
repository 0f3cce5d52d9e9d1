/*
 * Registers the app's scheduled work with ISchedulerService: a recurring CacheSavingJob and a
 * TimeZoneSyncJob started through RunJob.
 */
using System.Threading.Tasks;
using Ixvanix.Common;

internal static class ScheduledJobs
{
    private static string CacheSavingJobId = "CacheSavingJob";
    private static string StartupJobId = "StartupJob";

    internal static async Task ScheduleCacheSavingJob(ISchedulerService schedulerService)
    {
        // Repeats every 180 seconds under a fixed JobId.
        var @params = new DefaultJobParameters()
        {
            IntervalInSeconds = 180,
            JobId = CacheSavingJobId
        };

        await schedulerService.ScheduleJob(typeof(CacheSavingJob), @params);
    }

    internal static async Task ExecuteStartupJob(ISchedulerService schedulerService)
    {
        var @params = new StartupJobParameters()
        {
            JobId = StartupJobId
        };

        // Unlike the cache job, this goes through RunJob, and its parameters set no interval.
        await schedulerService.RunJob(typeof(TimeZoneSyncJob), @params);
    }
}
