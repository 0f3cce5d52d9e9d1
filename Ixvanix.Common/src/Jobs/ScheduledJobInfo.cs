/*
 * Holds a single settable string Id and nothing else.
 */
namespace Ixvanix.Common.Jobs;

public class ScheduledJobInfo
{
    public ScheduledJobInfo()
    {
    }

    public string Id { get; set; }
}
