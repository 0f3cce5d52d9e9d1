/*
 * Quartz job that persists the application cache through ICacheLoader.Save on each scheduled
 * firing except the first.
 */
using System.Threading.Tasks;
using Ixvanix.App.Services;
using Ixvanix.Common.Jobs;
using Microsoft.Extensions.Logging;
using Quartz;

internal sealed class CacheSavingJob : BaseScheduledJob<DefaultJobParameters>
{
    private readonly ICacheLoader _cacheLoader;

    public CacheSavingJob(ICacheLoader cacheLoader, ILogger<CacheSavingJob> logger) : base(logger)
    {
        _cacheLoader = cacheLoader;
    }

    protected override Task Execute(DefaultJobParameters parameters, IJobExecutionContext context)
    {
        // Quartz leaves PreviousFireTimeUtc null on a trigger's first firing, so no save happens
        // on that run.
        if (context.PreviousFireTimeUtc == null)
        {
            return Task.CompletedTask;
        }

        _cacheLoader.Save();

        return Task.CompletedTask;
    }
}
