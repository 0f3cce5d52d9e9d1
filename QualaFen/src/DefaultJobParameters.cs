/*
 * Scheduled-job parameters that add nothing to the base type's defaults.
 */
using Ixvanix.Common.Jobs;

internal sealed class DefaultJobParameters : BaseScheduledJobParameters
{
    public DefaultJobParameters()
    {
    }
}
