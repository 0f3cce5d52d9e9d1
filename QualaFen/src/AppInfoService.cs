/*
 * Resolves the folders the app uses for user data, installation and temporary files, creating each
 * folder on demand, and reports the assembly version as text. The data and temp paths are computed
 * on first read and cached, while the installation path is rebuilt and rechecked on every read.
 * IsFirstLaunch becomes true only when reading DataDir creates the data folder, so it is
 * meaningful only after DataDir or UserDatabasePath has been read.
 */
using System;
using System.IO;
using System.Reflection;
using Ixvanix.Common;
using Ixvanix.Common.Misc;

public sealed class AppInfoService : IAppInfoService
{
    private string? _dataDir;
    private string? _tempDir;
    /// <summary>
    /// Set only by the DataDir getter, when it has to create the data folder.
    /// </summary>
    private bool _isFirstLaunch;

    /// <summary>
    /// Instances are obtained through Create.
    /// </summary>
    private AppInfoService()
    {
    }

    public bool IsFirstLaunch => _isFirstLaunch;

    private void SetIsFirstLaunch(bool value)
    {
        _isFirstLaunch = value;

    }

    public static AppInfoService Create()
    {
        return new AppInfoService();
    }

    public string DataDir
    {
        get
        {
            // Once cached, later reads skip the existence check, so the first-launch flag can be
            // set at most once per instance.
            if (_dataDir != null)
                return _dataDir;

            string dataDir;
            if (Global.IsTestMode)
            {
                //Determine the folder which contains unit tests if in CI/CD mode.
                var path = Directory.GetCurrentDirectory();
                // Example: a current directory of C:\src\app\bin\Tests is cut to C:\src\app\bin,
                // then two parent steps give C:\src, so the data folder is C:\src\TestData.
                if (path.EndsWith(@"\Tests"))
                {
                    path = path.Substring(0, path.IndexOf(@"\Tests", StringComparison.Ordinal));
                }
                dataDir = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(path)!)!, "TestData");
            }
            else if (Global.SimulateFirstLaunch)
            {
                // In Simulate-First-Launch mode, redirect user data into a
                // new throwaway directory so the app boots as on its first launch.
                dataDir = Path.Combine(Path.GetTempPath(),
                    "QualaFenData-" + Utilities.RandomLetters(10));
            }
            else
            {
                dataDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "QualaFenData");
            }

            // First launch is detected only by the folder being absent; in simulate mode the
            // random folder name is new on each run, so the flag is set.
            if (!Directory.Exists(dataDir))
            {
                Directory.CreateDirectory(dataDir);
                SetIsFirstLaunch(true);
            }

            // The assignment caches the path and also returns it.
            return _dataDir = dataDir;
        }
    }

    /// <summary>
    /// The directory used for installation.
    /// </summary>
    public string InstallationDir
    {
        get
        {
            // Not cached, so each read checks the folder again and recreates it if it was removed.
            var installDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "QualaFen");
            if (!Directory.Exists(installDir))
            {
                Directory.CreateDirectory(installDir);
            }
            return installDir;
        }
    }

    /// <summary>
    /// Reading this resolves DataDir first, which can create the folder and set IsFirstLaunch.
    /// </summary>
    public string UserDatabasePath => Path.Combine(DataDir, "user.db");

    public string? TempDir
    {
        get
        {
            if (_tempDir != null)
                return _tempDir;

            var tempDir = Path.Combine(Path.GetTempPath(), "QualaFen");
            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(tempDir);
            }

            return _tempDir = tempDir;
        }
    }

    public string Version
    {
        get
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            var output = $"{version.Major}.{version.Minor}";
            if (version.Build != 0)
                output += $".{version.Build}";

            return output;
        }
    }
}
