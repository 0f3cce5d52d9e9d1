/*
 * Supplies the app's folder paths as configuration keys and creates each folder when it is first
 * needed. The data and temp paths are cached in static fields, so the first caller fixes them for
 * the rest of the process. Under unit tests both point to one random folder below the current
 * directory, and in test mode the data path comes from AppInfoService. Logs live under the data
 * folder and images under the temp folder.
 */
using System;
using System.IO;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Misc;
using Microsoft.Extensions.Configuration;

internal sealed class AppDirectoriesConfigurationProvider : ConfigurationProvider
{
    static string _dataDir;
    static string _tempDir;

    public override void Load()
    {
        // Data comes first, so under unit tests _tempDir is already set when the temp and image
        // paths are built.
        Set("DataDir", GetDataDirectory());
        Set("LogsDir", GetLogsDirectory());
        Set("ImageTempDir", GetImageTempDirectory());
        Set("TempDir", GetTempDirectory());
        Set("InstallationDir", AppDomain.CurrentDomain.BaseDirectory);
    }

    public static string GetImageTempDirectory()
    {
        var temp = Path.Combine(GetTempDirectory(), "images");

        if (!Directory.Exists(temp))
        {
            Directory.CreateDirectory(temp);
        }

        return temp;
    }

    public static string GetDataDirectory()
    {
        if (!string.IsNullOrEmpty(_dataDir))
        {
            return _dataDir;
        }

        if (Utils.IsUnitTest())
        {
            // Produces a path like <current dir>\LaunchesData\ followed by 10 random characters, a
            // fresh folder for each process.
            var unitTestLaunchesDir = Directory.GetCurrentDirectory() + "\\LaunchesData\\" + Utils.RandomString(10);
            var dir = Directory.CreateDirectory(unitTestLaunchesDir).FullName;
            _tempDir = dir;
            _dataDir = dir;
            return dir;
        }

        if (Global.IsTestMode)
        {
            // In test mode this path is neither created here nor copied into _tempDir.
            return _dataDir = AppInfoService.Create().DataDir;
        }

        var dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QualaFenData");

        if (!Directory.Exists(dataDir))
        {
            Directory.CreateDirectory(dataDir);
        }

        return _dataDir = dataDir;
    }

    public static string GetTempDirectory()
    {
        if (!string.IsNullOrEmpty(_tempDir))
        {
            return _tempDir;
        }

        var dir = Path.Combine(Path.GetTempPath(), "QualaFen");

        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        return _tempDir = dir;
    }

    public static string GetLogsDirectory()
    {
        var logsDir = Path.Combine(GetDataDirectory(), "Logs");

        if (!Directory.Exists(logsDir))
        {
            Directory.CreateDirectory(logsDir);
        }

        return logsDir;
    }
}
