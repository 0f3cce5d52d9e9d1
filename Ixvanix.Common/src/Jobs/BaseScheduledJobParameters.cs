/*
 * Settings shared by every job parameter type, bound by name from the job data map; Priority
 * starts at JobPriority.Default.
 */
namespace Ixvanix.Common.Jobs;

public abstract class BaseScheduledJobParameters
{
    public string JobId { get; set; }

    public int? IntervalInSeconds { get; set; }

    public string CronExpression { get; set; }

    public int Priority { get; set; } = JobPriority.Default;
}
