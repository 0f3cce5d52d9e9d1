using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Mcp.Bridge
{
    /// <summary>
    /// The stdio face of the bridge: reads JSON-RPC lines on stdin and writes replies on stdout. While the
    /// app runs (its discovery file in DataDir) each message goes to the app's bridge at &lt;Url&gt;/&lt;HandlerId&gt;/rpc;
    /// otherwise it is answered here through <see cref="McpRpc"/>, listing tools from the tools cache or
    /// ToolsFallback. A tool call first starts the app (ExecutablePath + LaunchArguments) and waits for it.
    /// </summary>
    public static class McpStdioProxy
    {
        public sealed class ProxyOptions
        {
            public string DataDir { get; set; }
            public string ExecutablePath { get; set; }
            public string LaunchArguments { get; set; }
            public string ServerName { get; set; }
            public string AppVersion { get; set; }
            public Func<JArray> ToolsFallback { get; set; }
        }

        private static readonly HttpClient Http = new HttpClient();
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        public static Task Run(ProxyOptions options)
        {
            return Run(options, new StreamReader(Console.OpenStandardInput(), Utf8),
                new StreamWriter(Console.OpenStandardOutput(), Utf8) { AutoFlush = true });
        }

        public static async Task Run(ProxyOptions options, TextReader input, TextWriter output)
        {
            var session = new Session(options);
            var rpc = new McpRpc(session, session);
            string line;
            while ((line = await input.ReadLineAsync().ConfigureAwait(false)) != null)
            {
                if (string.IsNullOrWhiteSpace(line)) continue;
                string reply = await session.Forward(line).ConfigureAwait(false);
                if (reply == null && session.Failure == null && IsToolCall(line) && await session.Launch().ConfigureAwait(false))
                    reply = await session.Forward(line).ConfigureAwait(false);
                if (reply == null) reply = await rpc.Handle(line).ConfigureAwait(false);
                if (string.IsNullOrEmpty(reply)) continue;
                await output.WriteLineAsync(reply).ConfigureAwait(false);
                await output.FlushAsync().ConfigureAwait(false);
            }
        }

        private static bool IsToolCall(string line)
        {
            try { return McpEnvelope.Str(JObject.Parse(line), "method") == "tools/call"; }
            catch (JsonException) { return false; }
        }

        /// <summary>One proxy run: the local host and tool set McpRpc answers with, and the app it started.</summary>
        private sealed class Session : IMcpHost, IMcpToolSet
        {
            private readonly ProxyOptions options;
            private Process launched;

            public Session(ProxyOptions options) => this.options = options;

            /// <summary>The app's own non-JSON-RPC answer (e.g. UNAUTHORIZED) to the current message, if any.</summary>
            public JObject Failure { get; private set; }

            public string DataDir => options.DataDir;
            public string AppVersion => options.AppVersion;
            public string ServerName => options.ServerName;
            // The proxy itself grants nothing; the running app decides.
            public bool Enabled => false;
            public bool WriteEnabled => false;
            public bool AutomationEnabled => false;
            public void Log(string message, Exception exception = null) => Console.Error.WriteLine(message + (exception == null ? "" : ": " + exception));

            public JArray Schemas =>
                BridgeDiscovery.Read<JArray>(DataDir, BridgeDiscovery.ToolsCacheFileName) ?? options.ToolsFallback?.Invoke() ?? new JArray();

            public Task<JObject> Invoke(string methodName, JToken args) => Task.FromResult(Failure
                ?? McpEnvelope.Fail("NOT_RUNNING", options.ServerName + " is not running, or its MCP bridge could not be reached. Start it and try again."));

            /// <summary>The app's reply ("" for none), or null when there is no reachable app to answer.</summary>
            public async Task<string> Forward(string line)
            {
                Failure = null;
                JObject discovery = BridgeDiscovery.Read<JObject>(DataDir, BridgeDiscovery.DiscoveryFileName);
                string url = (string)discovery?["Url"];
                if (string.IsNullOrEmpty(url)) return null;
                var request = new HttpRequestMessage(HttpMethod.Post, url.TrimEnd('/') + "/" + (string)discovery["HandlerId"] + "/rpc")
                {
                    Content = new StringContent(line, Utf8, "application/json")
                };
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + (string)discovery["Token"]);
                try
                {
                    using (HttpResponseMessage response = await Http.SendAsync(request).ConfigureAwait(false))
                    {
                        string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (response.IsSuccessStatusCode && string.IsNullOrWhiteSpace(text)) return string.Empty;
                        JObject reply = null;
                        try { reply = JObject.Parse(text); } catch (JsonException) { }
                        if (reply?["jsonrpc"] != null) return reply.ToString(Formatting.None);
                        Failure = reply ?? McpEnvelope.Fail("INTERNAL", (int)response.StatusCode + " " + response.ReasonPhrase);
                        return null;
                    }
                }
                catch (HttpRequestException)
                {
                    // Nothing listens there: a discovery file left behind by an app that has ended.
                    return null;
                }
                catch (TaskCanceledException)
                {
                    Failure = McpEnvelope.Fail("INTERNAL", "The app did not answer in time.");
                    return null;
                }
            }

            /// <summary>Starts the app unless it is already starting, then waits up to 30 s for it to publish a fresh discovery file.</summary>
            public async Task<bool> Launch()
            {
                if (string.IsNullOrEmpty(options.ExecutablePath) || !File.Exists(options.ExecutablePath)) return false;
                string file = Path.Combine(DataDir, BridgeDiscovery.DiscoveryFileName);
                DateTime since = DateTime.UtcNow;
                try
                {
                    // Shell start, so the app inherits none of the proxy's stdio pipes.
                    if (launched == null || launched.HasExited)
                        launched = Process.Start(new ProcessStartInfo(options.ExecutablePath, options.LaunchArguments ?? string.Empty) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    Log("MCP: could not start " + options.ExecutablePath, ex);
                    return false;
                }
                for (int i = 0; i < 120 && launched != null && !launched.HasExited; i++)
                {
                    await Task.Delay(250).ConfigureAwait(false);
                    if (File.Exists(file) && File.GetLastWriteTimeUtc(file) >= since) return true;
                }
                return false;
            }
        }
    }
}
