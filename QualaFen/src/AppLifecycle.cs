using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Ixvanix.Common;
using Ixvanix.Common.Implementation;

/// <summary>
/// The app's life around its main window: once it is initialized its scheduled jobs start; once it is closed the
/// process is made to end.
/// </summary>
public static class AppLifecycle
{
    /// <summary>
    /// Called when the services are initialized and the main window is loaded: schedules the cache-saving job and
    /// runs the start-up job (ScheduledJobs).
    /// </summary>
    public static void OnInitialized()
    {
        var scheduler = ContainerService.GetContainer().Resolve<ISchedulerService>();
        Task.Run(async () =>
        {
            try
            {
                await ScheduledJobs.ScheduleCacheSavingJob(scheduler);
                await ScheduledJobs.ExecuteStartupJob(scheduler);
            }
            catch (Exception ex)
            {
                ErrorLogger.LogError("Scheduled jobs", ex);
            }
        });
    }

    /// <summary>
    /// Kills the process if it has not ended within the timeout (a shutdown that hangs).
    /// </summary>
    public static void EnsureShutdown(TimeSpan timeout)
    {
        new Thread(() =>
        {
            Thread.Sleep(timeout);
            Process.GetCurrentProcess().Kill();
        }) { IsBackground = true }.Start();
    }
}
