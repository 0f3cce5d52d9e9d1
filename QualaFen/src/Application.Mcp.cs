/*
 * Describes one MCP server integration for the connection UI and locates the executable that MCP
 * clients should launch. McpServerEntry holds configuration values set by its caller. It also
 * exposes Logo, looked up by icon key and resized, and InstalledBadge, a localized label that is
 * shown only when the entry is installed. Its static methods ask LauncherLocator for
 * qualafen-mcp.exe in the install root, copying it there when missing, and pick launch arguments
 * based on which executable was found. LauncherLocator returns a path only when the running
 * program sits in an app-<version> folder whose parent holds Update.exe.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Ixvanix.Common.Localization;
using EvtaRia.Controls;

public sealed class McpServerEntry
{
    private string _id;
    private string _displayName;
    private McpConnectionMode _transport;
    private string _configPath;
    private bool _isInstalled;
    private int _priority;
    private string _homeUrl;
    private string _executable;
    private string _snippet;
    private string _docsUrl;
    /// <summary>
    /// Defaults used until a caller sets other values: the top-level configuration key and the icon
    /// key that Logo looks up.
    /// </summary>
    private string _configRootKey = "mcpServers";
    /// <summary>
    /// GetArgList and Steps return these same list instances and there are no setters, so callers
    /// fill the lists in place.
    /// </summary>
    private readonly List<string> _argList = new List<string>();
    private string _iconKey = "AssistantGenericIcon";
    private readonly List<string> _steps = new List<string>();

    public McpServerEntry()
    {
    }

    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }

    public string DisplayName
    {
        get { return _displayName; }
        set { _displayName = value; }
    }

    public McpConnectionMode GetTransport()
    {
        return _transport;
    }

    public void SetTransport(McpConnectionMode value)
    {
        _transport = value;
    }

    public string GetConfigPath()
    {
        return _configPath;
    }

    public void SetConfigPath(string value)
    {
        _configPath = value;
    }

    public string GetConfigRootKey()
    {
        return _configRootKey;
    }

    public void SetConfigRootKey(string value)
    {
        _configRootKey = value;
    }

    public List<string> GetArgList()
    {
        return _argList;
    }

    public bool IsInstalled()
    {
        return _isInstalled;
    }

    public void SetInstalled(bool value)
    {
        _isInstalled = value;
    }

    public int GetPriority()
    {
        return _priority;
    }

    public void SetPriority(int value)
    {
        _priority = value;
    }

    public string GetIconKey()
    {
        return _iconKey;
    }

    public void SetIconKey(string value)
    {
        _iconKey = value;
    }

    public object Logo
    {
        get
        {
            // An unknown icon key yields null instead of an image.
            FlatIcon flatIcon = FlatIcon.Get(GetIconKey());
            if (flatIcon != null)
            {
                return flatIcon.Resize(18.0, 18.0);
            }

            return null;
        }
    }

    public string InstalledBadge
    {
        get
        {
            if (!IsInstalled())
            {
                return string.Empty;
            }

            return Loc.Get("Mcp.Connect.Installed");
        }
    }

    public string GetHomeUrl()
    {
        return _homeUrl;
    }

    public void SetHomeUrl(string value)
    {
        _homeUrl = value;
    }

    public string Command { get; set; }

    public string GetExecutable()
    {
        return _executable;
    }

    public void SetExecutable(string value)
    {
        _executable = value;
    }

    public List<string> Steps
    {
        get { return _steps; }
    }

    public string Snippet
    {
        get { return _snippet; }
        set { _snippet = value; }
    }

    public string GetDocsUrl()
    {
        return _docsUrl;
    }

    public void SetDocsUrl(string value)
    {
        _docsUrl = value;
    }

    /// <summary>
    /// Prefers a launcher already in the install root, then tries to copy one there. Otherwise it
    /// falls back to the running executable, then to QualaFen.exe under the base directory.
    /// </summary>
    public static string ResolveLauncherPath()
    {
        // EnsureLauncherCopy runs only when FindLauncher finds nothing. An existing launcher in
        // the install root is therefore returned as is, without any version comparison here.
        string launcherPath = LauncherLocator.FindLauncher() ?? LauncherLocator.EnsureLauncherCopy();
        if (!string.IsNullOrEmpty(launcherPath))
        {
            return launcherPath;
        }

        Assembly entryAssembly = Assembly.GetEntryAssembly();
        string location = entryAssembly == null ? null : entryAssembly.Location;
        if (!string.IsNullOrEmpty(location))
        {
            return location;
        }

        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QualaFen.exe");
    }

    public static bool UsesDedicatedLauncher()
    {
        // Decided by file name alone. Each call resolves the path again, which may copy the
        // launcher.
        return string.Equals(Path.GetFileName(ResolveLauncherPath()), "qualafen-mcp.exe",
            StringComparison.OrdinalIgnoreCase);
    }

    public static string[] GetLauncherArgs()
    {
        // The main executable is started with "mcp-stdio"; the dedicated launcher is started with
        // no arguments.
        if (!UsesDedicatedLauncher())
        {
            return new string[] {"mcp-stdio"};
        }

        return new string[0];
    }
}

internal static class LauncherLocator
{
    /// <summary>
    /// Copies qualafen-mcp.exe from the running program's base directory to the install root when
    /// ShouldCopyLauncher asks for it. It returns null for a missing source file or a program
    /// outside the install layout. Any exception is logged and also yields null.
    /// </summary>
    public static string EnsureLauncherCopy()
    {
        try
        {
            string installRoot = CurrentInstallFolder();
            if (installRoot == null)
            {
                return null;
            }

            string sourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "qualafen-mcp.exe");
            if (!File.Exists(sourcePath))
            {
                return null;
            }

            string targetPath = Path.Combine(installRoot, "qualafen-mcp.exe");
            if (ShouldCopyLauncher(sourcePath, targetPath))
            {
                File.Copy(sourcePath, targetPath, true);
            }

            return File.Exists(targetPath) ? targetPath : null;
        }
        catch (Exception ex)
        {
            ErrorLogger.LogError("MCP: could not place the launcher", ex);
        }

        return null;
    }

    /// <summary>
    /// Unlike EnsureLauncherCopy, this never writes files, and it swallows errors without logging
    /// them.
    /// </summary>
    public static string FindLauncher()
    {
        try
        {
            string installRoot = CurrentInstallFolder();
            if (installRoot == null)
            {
                return null;
            }

            string launcherPath = Path.Combine(installRoot, "qualafen-mcp.exe");
            return File.Exists(launcherPath) ? launcherPath : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// For a program at C:\...\QualaFen\app-1.2.3\QualaFen.exe, the directory is ...\app-1.2.3 and
    /// its name passes IsSquirrelAppFolder. The parent ...\QualaFen is returned only if it contains
    /// Update.exe. Any other layout returns null.
    /// </summary>
    private static string CurrentInstallFolder()
    {
        string directoryName =
            Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location ??
                                  AppDomain.CurrentDomain.BaseDirectory);
        if (string.IsNullOrEmpty(directoryName))
        {
            return null;
        }

        // A trailing separator would make GetFileName return an empty string instead of the folder
        // name.
        directoryName = directoryName.TrimEnd(Path.DirectorySeparatorChar);
        if (!IsSquirrelAppFolder(Path.GetFileName(directoryName)))
        {
            return null;
        }

        string installRoot = Path.GetDirectoryName(directoryName);
        if (string.IsNullOrEmpty(installRoot))
        {
            return null;
        }

        if (!File.Exists(Path.Combine(installRoot, "Update.exe")))
        {
            return null;
        }

        return installRoot;
    }

    private static bool IsSquirrelAppFolder(string name)
    {
        if (string.IsNullOrEmpty(name) || !name.StartsWith("app-", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        Version result;
        // Version.TryParse needs two to four numeric components, so "app-1.2.3" qualifies but
        // "app-1" and "app-beta" do not.
        return Version.TryParse(name.Substring("app-".Length), out result);
    }

    /// <summary>
    /// Asks for a copy when the target is missing, when either file version cannot be read, or when
    /// the version strings differ in either direction, older or newer.
    /// </summary>
    private static bool ShouldCopyLauncher(string source, string target)
    {
        if (!File.Exists(target))
        {
            return true;
        }

        try
        {
            string sourceVersion = FileVersionInfo.GetVersionInfo(source).FileVersion;
            string targetVersion = FileVersionInfo.GetVersionInfo(target).FileVersion;
            return !string.Equals(sourceVersion, targetVersion, StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception)
        {
            return true;
        }
    }
}
