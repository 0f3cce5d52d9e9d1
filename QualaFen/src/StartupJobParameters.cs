using Ixvanix.Common.Jobs;

/// <summary>
/// Parameters of the job run once at start-up; nothing beyond the base scheduled job parameters.
/// </summary>
internal sealed class StartupJobParameters : BaseScheduledJobParameters
{
}
