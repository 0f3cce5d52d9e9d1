/*
 * Fixed English messages for scheduler exceptions, scheduler log lines, and failures to save or
 * reset settings.
 */
namespace Ixvanix.Common.L10n.Generated
{
    /// <summary>
    /// Scheduler and settings messages (log and exception texts).
    /// </summary>
    public static class Strings
    {
        public const string SchedulerAlreadyRunningExceptionError = "The scheduler is already running.";
        public const string SchedulerNotRunningExceptionError = "The scheduler is not running.";
        public const string SchedulerShutdownExceptionError = "The scheduler has been shut down.";
        public const string SchedulerJobIdNotSetExceptionError = "The job id is not set.";
        /// <summary>
        /// One message covers both zero and negative intervals.
        /// </summary>
        public const string SchedulerNegativeOrZeroJobIntervalExceptionError = "The job interval must be greater than zero.";
        public const string SchedulerJobScheduledLog = "Job scheduled.";
        public const string SchedulerJobRunLog = "Job started.";
        /// <summary>
        /// The braced names here and below are message-template placeholders, not numeric indices,
        /// so string.Format would reject these texts rather than fill them.
        /// </summary>
        public const string SettingsCollectionUpdateError = "Could not save settings {Settings}.";
        public const string SettingsServiceResetError = "Could not reset settings ({Error}).";
    }
}
