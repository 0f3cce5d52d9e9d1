namespace Ixvanix.Common
{
    /// <summary>
    /// Provides access to application information like version, paths, etc.
    /// </summary>
    public interface IAppInfoService
    {
        /// <summary>
        /// Gets the application data directory path.
        /// </summary>
        string DataDir { get; }
        /// <summary>
        /// Gets the first launch.
        /// </summary>
        /// <value>
        /// The first launch.
        /// </value>
        bool IsFirstLaunch { get; }

        /// <summary>
        /// Gets the installation directory path.
        /// </summary>
        string InstallationDir { get; }

        /// <summary>
        /// Gets the path to the user database.
        /// </summary>
        string UserDatabasePath { get; }

        /// <summary>
        /// Gets the temporary files directory path.
        /// </summary>
        string TempDir { get; }

        /// <summary>
        /// Gets the application version.
        /// </summary>
        string Version { get; }
    }
}
