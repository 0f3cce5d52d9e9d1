/*
 * Detects when the app was started as an MCP stdio server and hands control to the bridge's stdio
 * proxy. The proxy gets the data directory, the executable path, the launch arguments and a
 * fallback tool list. Test mode switches both the data directory and the arguments passed on.
 */
using Mcp.Bridge;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

internal static class McpLauncher
{
    /// <summary>
    /// Either spelling of the flag counts, with or without the leading dashes, and a null array
    /// means normal mode.
    /// </summary>
    public static bool IsMcpStdioMode(string[] args)
    {
        return args != null &&
               (Array.IndexOf(args, "--mcp-stdio") >= 0 ||
                Array.IndexOf(args, "mcp-stdio") >= 0);
    }

    public static Task RunAsync(string[] args)
    {
        var testMode = args != null &&
                       (Array.IndexOf(args, "--test-mode") >= 0 ||
                        Array.IndexOf(args, "test-mode") >= 0);
        var executablePath = Assembly.GetEntryAssembly()?.Location;

        return McpStdioProxy.Run(new McpStdioProxy.ProxyOptions
        {
            DataDir = ResolveDataDir(testMode),
            ExecutablePath = executablePath,
            LaunchArguments = testMode ? "--test-mode" : string.Empty,
            ServerName = "qualafen",
            AppVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "unknown",
            ToolsFallback = () => GalteVelLocalMcpBridge.GetToolsDescriptor()
        });
    }

    private static string ResolveDataDir(bool testMode)
    {
        if (testMode)
        {
            var currentDirectoryPath = Directory.GetCurrentDirectory();
            // Cuts the path at "\Tests" and then goes two levels up: C:\src\App\bin\Tests becomes
            // C:\src\App\bin, then C:\src, which gives C:\src\TestData.
            if (currentDirectoryPath.EndsWith("\\Tests", StringComparison.Ordinal))
            {
                currentDirectoryPath = currentDirectoryPath.Substring(0, currentDirectoryPath.IndexOf("\\Tests", StringComparison.Ordinal));
            }

            var solutionDirectoryPath = Path.GetDirectoryName(Path.GetDirectoryName(currentDirectoryPath));
            if (!string.IsNullOrEmpty(solutionDirectoryPath))
            {
                return Path.Combine(solutionDirectoryPath, "TestData");
            }
        }

        // This path is used outside test mode, and also in test mode when the path has no
        // grandparent, such as at a drive root.
        return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "QualaFenData");
    }
}
