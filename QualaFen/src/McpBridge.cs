/*
 * Exposes application settings and environment details to an MCP bridge through one static
 * IMcpHost adapter. Three switches read the MCP settings from the dependency container, but all
 * return true in test mode or when QUALAFEN_BRIDGE_AUTOMATION is "1". Container failures never
 * throw. A missing setting turns a switch off, the data directory falls back to a local folder,
 * and the version becomes "unknown". RunOnDispatcher moves async work onto the WPF UI thread when
 * an application exists.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Ixvanix.Common;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.Misc;
using Ixvanix.Models.Settings;
using Autofac;
using Mcp.Bridge;

internal static class McpBridge
{
    /// <summary>
    /// The adapter reads each value on every access, so changed settings apply without rebuilding
    /// it.
    /// </summary>
    public static readonly IMcpHost Host = new McpHostAdapter();

    public static bool Enabled
    {
        get
        {
            // Test mode or QUALAFEN_BRIDGE_AUTOMATION set to "1" turns the switch on regardless of
            // stored settings; otherwise a missing setting means off.
            if (!Global.IsTestMode && Environment.GetEnvironmentVariable("QUALAFEN_BRIDGE_AUTOMATION") != "1")
            {
                return GetMcpSettings()?.Enabled ?? false;
            }
            return true;
        }
    }

    public static bool WriteEnabled
    {
        get
        {
            if (!Global.IsTestMode && Environment.GetEnvironmentVariable("QUALAFEN_BRIDGE_AUTOMATION") != "1")
            {
                return GetMcpSettings()?.WriteEnabled ?? false;
            }
            return true;
        }
    }

    public static bool AutomationEnabled
    {
        get
        {
            if (!Global.IsTestMode && Environment.GetEnvironmentVariable("QUALAFEN_BRIDGE_AUTOMATION") != "1")
            {
                return GetMcpSettings()?.AutomationEnabled ?? false;
            }
            return true;
        }
    }

    public static string GetDataDirectory()
    {
        try
        {
            // Falls back to a QualaFenData folder under local application data when the container
            // cannot resolve app info.
            return ContainerService.GetContainer().Resolve<IAppInfoService>().DataDir;
        }
        catch (Exception)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QualaFenData");
        }
    }

    public static string GetAppVersion()
    {
        try
        {
            return ContainerService.GetContainer().Resolve<IAppInfoService>().Version;
        }
        catch (Exception)
        {
            return "unknown";
        }
    }

    /// <summary>
    /// InvokeAsync yields the Task&lt;T&gt; the action returned, so a second await is needed to get
    /// the result. Without a current application or dispatcher, the action runs on the caller's
    /// thread.
    /// </summary>
    public static async Task<T> RunOnDispatcher<T>(Func<Task<T>> action)
    {
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher == null)
        {
            return await action();
        }
        var task = await dispatcher.InvokeAsync(action);
        return await task;
    }

    /// <summary>
    /// Returns null on any resolution or read failure, which the switches treat as off.
    /// </summary>
    private static SettingsMcp GetMcpSettings()
    {
        try
        {
            return ContainerService.GetContainer().Resolve<ISettingService>().GetSettings<SettingsMcp>();
        }
        catch (Exception)
        {
            return null;
        }
    }

    private sealed class McpHostAdapter : IMcpHost
    {
        public string DataDir => McpBridge.GetDataDirectory();
        public string AppVersion => McpBridge.GetAppVersion();
        public string ServerName => "qualafen";
        public bool Enabled => McpBridge.Enabled;
        public bool WriteEnabled => McpBridge.WriteEnabled;
        public bool AutomationEnabled => McpBridge.AutomationEnabled;

        /// <summary>
        /// When no exception is given, one is built from the message, so the logger always receives
        /// one.
        /// </summary>
        public void Log(string message, Exception exception = null) => ErrorLogger.LogError(message, exception ?? new Exception(message));
    }
}
