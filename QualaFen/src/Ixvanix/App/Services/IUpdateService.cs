using System.Threading.Tasks;

namespace Ixvanix.App.Services
{
    /// <summary>
    /// Provides services for managing the application's update lifecycle, including checking for updates,
    /// applying updates, and tracking update progress.
    /// </summary>
    /// <remarks>Use this service to check for new software versions, retrieve update information, and monitor
    /// update status. The service exposes properties that describe the current state of the update process, such as
    /// whether an update is in progress or has been applied.</remarks>
    public interface IUpdateService
    {
        /// <summary>
        /// Version of the update found by CheckForUpdates; only the declaration is shown, so its
        /// empty state is unknown.
        /// </summary>
        string NewUpdateVersion { get; }

        bool IsUpdateInProgress { get; }
        bool IsNewVersionApplied { get; }

        /// <summary>
        /// Progress of the running update; no unit or range is declared here.
        /// </summary>
        int Progress { get; }

        Task CheckForUpdates();

        Task Update();


    }
}
