using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Common.Jobs;

namespace Ixvanix.Common
{
    /// <summary>
    /// Schedules and runs jobs by type. The parameters object carries the job's settings, and
    /// DeleteJob reports through its result whether a job was removed.
    /// </summary>
    public interface ISchedulerService
    {
        /// <summary>
        /// Starts this instance.
        /// </summary>
        Task Start();

        /// <summary>
        /// Stops this instance.
        /// </summary>
        Task Stop();

        /// <summary>
        /// Determines whether this instance is empty.
        /// </summary>
        bool IsEmpty();

        /// <summary>
        /// Clears this instance.
        /// </summary>
        void Clear();

        /// <summary>
        /// Schedules the new job.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        Task ScheduleJob(Type jobType, BaseScheduledJobParameters parameters);

        /// <summary>
        /// Runs the job.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        Task RunJob(Type jobType, BaseScheduledJobParameters parameters);

        /// <summary>
        /// Deletes the job.
        /// </summary>
        Task<bool> DeleteJob(string jobId);

        /// <summary>
        /// Gets the jobs.
        /// </summary>
        Task<List<ScheduledJobInfo>> GetJobs();
    }
}

namespace Ixvanix.Common.Jobs
{
    /// <summary>
    /// Contains Job priorities
    /// </summary>
    public static class JobPriority
    {
        /// <summary>
        /// The default
        /// </summary>
        public const int Default = 100;
        /// <summary>
        /// The medium
        /// </summary>
        public const int Medium = 200;
        /// <summary>
        /// The high
        /// </summary>
        public const int High = 300;
        /// <summary>
        /// The critical
        /// </summary>
        public const int Critical = 400;
    }
}
