/*
 * Builds the list of assistants offered for connecting to the app's bridge, and adds or removes
 * the app's server entry in a client's JSON config. McpClientCatalog gives each entry its mode,
 * launcher arguments, steps and a paste-ready snippet. For automatic entries, McpConfigService
 * reads the config file, edits the object under the entry's root key, and writes the whole file
 * back. Every entry is keyed by McpBridge.Host.ServerName, so connecting twice overwrites one
 * entry rather than adding a second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvanix.Common.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>How a client is connected: QualaFen writes its config file, the user runs a command, or pastes a snippet.</summary>
public enum McpConnectionMode
{
    Automatic,
    Command,
    Manual
}

/// <summary>
/// The assistants the connect dialog offers. For an automatic client GetConfigRootKey() is the object
/// in its config file that holds its servers.
/// </summary>
internal static class McpClientCatalog
{
    public static List<McpServerEntry> GetClients()
    {
        string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        // The four file-editing clients differ only in config path, root key, home page and
        // priority; three use the root key "mcpServers", one uses "servers".
        var clients = new List<McpServerEntry>
        {
            Automatic("claude-desktop", "Claude Desktop", Path.Combine(appData, "Claude", "claude_desktop_config.json"), "mcpServers", "https://claude.ai/download", 1),
            Automatic("cursor", "Cursor", Path.Combine(home, ".cursor", "mcp.json"), "mcpServers", "https://cursor.com", 2),
            Automatic("vscode", "VS Code", Path.Combine(appData, "Code", "User", "mcp.json"), "servers", "https://code.visualstudio.com", 3),
            Automatic("windsurf", "Windsurf", Path.Combine(home, ".codeium", "windsurf", "mcp_config.json"), "mcpServers", "https://windsurf.com", 4),
        };

        var claudeCode = Entry("claude-code", "Claude Code", McpConnectionMode.Command, 5);
        claudeCode.SetExecutable("claude");
        // The command runs the same launcher and arguments that ServerJson writes, joined into one
        // line by CommandLine.
        claudeCode.Command = "claude mcp add --scope user " + McpBridge.Host.ServerName + " -- " + CommandLine();
        claudeCode.Steps.Add(Loc.Get("Mcp.Connect.Steps.Command", claudeCode.DisplayName));
        clients.Add(claudeCode);

        var other = Entry("other", Loc.Get("Mcp.Connect.Other"), McpConnectionMode.Manual, 6);
        other.Steps.Add(Loc.Get("Mcp.Connect.Steps.Manual"));
        // The manual entry never gets a config root key, so its snippet always nests the server
        // under "mcpServers".
        other.Snippet = new JObject { ["mcpServers"] = new JObject { [McpBridge.Host.ServerName] = ServerJson(other) } }.ToString(Formatting.Indented);
        clients.Add(other);

        // Installed entries sort first, and priority orders each group; an installed entry with
        // priority 4 comes before an uninstalled one with priority 1.
        return clients.OrderByDescending(c => c.IsInstalled()).ThenBy(c => c.GetPriority()).ToList();
    }

    /// <summary>The server entry a client's config holds: the launcher and its arguments.</summary>
    public static JObject ServerJson(McpServerEntry client) =>
        new JObject { ["command"] = McpServerEntry.ResolveLauncherPath(), ["args"] = new JArray(client.GetArgList().ToArray()) };

    private static McpServerEntry Automatic(string id, string name, string configPath, string rootKey, string homeUrl, int priority)
    {
        var entry = Entry(id, name, McpConnectionMode.Automatic, priority);
        entry.SetConfigPath(configPath);
        entry.SetConfigRootKey(rootKey);
        entry.SetHomeUrl(homeUrl);
        // Installed means only that the config file's folder exists; the file itself may still be
        // missing.
        entry.SetInstalled(Directory.Exists(Path.GetDirectoryName(configPath)));
        // The snippet nests the server under this client's own root key, e.g. { "servers": { name:
        // { command, args } } } for the client whose root key is "servers".
        entry.Snippet = new JObject { [rootKey] = new JObject { [McpBridge.Host.ServerName] = ServerJson(entry) } }.ToString(Formatting.Indented);
        entry.Steps.Add(Loc.Get("Mcp.Connect.Steps.Open", name, configPath));
        entry.Steps.Add(Loc.Get("Mcp.Connect.Steps.Paste", rootKey));
        entry.Steps.Add(Loc.Get("Mcp.Connect.Steps.Restart", name));
        return entry;
    }

    private static McpServerEntry Entry(string id, string name, McpConnectionMode mode, int priority)
    {
        var entry = new McpServerEntry { Id = id, DisplayName = name };
        entry.SetTransport(mode);
        entry.SetPriority(priority);
        // Every entry starts with the shared launcher arguments, and ServerJson later copies this
        // list into "args".
        entry.GetArgList().AddRange(McpServerEntry.GetLauncherArgs());
        return entry;
    }

    /// <summary>
    /// The launcher path is wrapped in quotes so a path containing spaces stays one word on the
    /// command line.
    /// </summary>
    private static string CommandLine() => "\"" + McpServerEntry.ResolveLauncherPath() + "\" " + string.Join(" ", McpServerEntry.GetLauncherArgs());
}

/// <summary>The outcome of writing a client's config: a message for the dialog, and whether it worked.</summary>
internal sealed class McpConfigResult
{
    private readonly string message;
    private readonly bool succeeded;

    public McpConfigResult(string message, bool succeeded)
    {
        this.message = message;
        this.succeeded = succeeded;
    }

    public string GetMessage() => message;

    public bool IsSuccess() => succeeded;
}

/// <summary>Adds QualaFen to an automatic client's config file, or takes it out, keeping everything else in it.</summary>
internal static class McpConfigService
{
    public static bool IsRegistered(McpServerEntry client)
    {
        // Only automatic clients have a config file to inspect, so command and manual entries
        // always report not registered.
        if (client == null || client.GetTransport() != McpConnectionMode.Automatic) return false;
        // A config that fails to read or parse counts as not registered instead of throwing.
        try { return Read(client)?[client.GetConfigRootKey()]?[McpBridge.Host.ServerName] != null; }
        catch (Exception) { return false; }
    }

    /// <summary>
    /// This replaces any existing entry of the same name, so repeated connects leave a single
    /// entry.
    /// </summary>
    public static McpConfigResult Connect(McpServerEntry client) => Change(client, "Mcp.Connect.Result.Connected", servers =>
        servers[McpBridge.Host.ServerName] = McpClientCatalog.ServerJson(client));

    /// <summary>
    /// Removing a name that is absent changes nothing in the object, but Change still rewrites the
    /// file.
    /// </summary>
    public static McpConfigResult Disconnect(McpServerEntry client) => Change(client, "Mcp.Connect.Result.Disconnected", servers =>
        servers.Remove(McpBridge.Host.ServerName));

    private static McpConfigResult Change(McpServerEntry client, string doneKey, Action<JObject> change)
    {
        string path = client.GetConfigPath();
        try
        {
            // A missing or blank file starts from an empty object. A file that is not JSON throws
            // here and ends in the Failed result, leaving the file untouched.
            JObject config = Read(client) ?? new JObject();
            // If the root key holds something other than an object, such as an array, it is
            // replaced by an empty object and that value is lost.
            if (!(config[client.GetConfigRootKey()] is JObject servers))
                config[client.GetConfigRootKey()] = servers = new JObject();
            change(servers);
            // The folder is created so that writing succeeds even when the client's config folder
            // does not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The whole config is written back indented. Other servers and settings are kept, but
            // the file's original formatting is not.
            File.WriteAllText(path, config.ToString(Formatting.Indented));
            return new McpConfigResult(Loc.Get(doneKey, client.DisplayName), true);
        }
        catch (Exception ex)
        {
            ErrorLogger.LogError("MCP connect: " + path, ex);
            // Any failure, whether reading, parsing or writing, is logged with the path and
            // reported to the dialog with the exception's message.
            return new McpConfigResult(Loc.Get("Mcp.Connect.Result.Failed", client.DisplayName, ex.Message), false);
        }
    }

    /// <summary>The client's config, or null when it has none yet; a file that is not JSON throws.</summary>
    private static JObject Read(McpServerEntry client)
    {
        string path = client.GetConfigPath();
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
        string text = File.ReadAllText(path);
        // A file holding only whitespace is treated like a missing one.
        return string.IsNullOrWhiteSpace(text) ? null : JObject.Parse(text);
    }
}
