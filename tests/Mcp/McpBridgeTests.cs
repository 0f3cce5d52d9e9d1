/*
 * Exercises the app's MCP bridge three ways: over HTTP, through a child mono process running
 * `--mcp-stdio`, and through the writer of an MCP client's config file. A Bybit account is added
 * lazily and shared across the class. The lazy start waits for the account's first tickers, starts
 * the HTTP server and waits for the discovery file. The tests that reach the server all await that
 * start first. Http sends one request with the bearer token, Rpc wraps a JSON-RPC envelope around
 * it, and Tool unwraps the JSON text of a tools/call result. Tests flip the shared SettingsMcp
 * flags, so each one sets the flags it needs before relying on them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Ixvanix.Common;
using Ixvanix.Common.Misc;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Requests.Requests;
using Mcp.Bridge;
using Newtonsoft.Json.Linq;
using QualaFen.Tests.Common;
using QualaFen.Tests.Exchanges;
using QualaFen.Tests.Services;
using Xunit;

namespace QualaFen.Tests.Mcp
{
    /// <summary>
    /// The MCP bridge of the app's HTTP server (McpHttpController: /mcp/status, /mcp/tool/{name}, /mcp/rpc) on a Bybit
    /// exchange served by the stand-in, and `mono QualaFen.exe --mcp-stdio` as a process in front of it.
    /// </summary>
    [Collection("StandInExchange")]
    public class McpBridgeTests
    {
        /// <summary>
        /// Start runs at most once per test run, and every test gets the same exchange id. A start
        /// that throws leaves a faulted task that each later test awaits again.
        /// </summary>
        private static readonly Lazy<Task<string>> Bybit = new(Start);
        /// <summary>
        /// Resolved from the container on every read; tests change Enabled and WriteEnabled through
        /// it and expect the bridge to see the change on its next request.
        /// </summary>
        private static SettingsMcp Settings => TestContainer.Container.Resolve<ISettingService>().GetSettings<SettingsMcp>();
        private static string DataDir => TestContainer.Container.Resolve<IAppInfoService>().DataDir;

        /// <summary>The services, a Bybit exchange with its tickers, and the HTTP server with its discovery file.</summary>
        private static async Task<string> Start()
        {
            // Reuses the container built for the exchange tests rather than building one of its
            // own.
            var c = await ExchangesMarketsServicesTests.Built.Value;
            await c.Resolve<IModulesLifetimeService>().InitializeServices(typeof(InitializeDatabaseRequest));
            // Picks the Bybit account registration by full type name; Single throws if there is
            // none or more than one.
            var account = c.ResolveKeyed<IEnumerable<ExchangeBase>>(RegistrationKey.Account).Single(a => a.GetType().FullName == "Ixvanix.Exchange.Bybit.Account");
            account.Title = "Mcp Bybit";
            var loaded = new TaskCompletionSource<bool>();
            string id = null;
            var subscriber = new object();
            // The subscription is made before Add so a TickersUpdated raised during Add is not
            // missed; the handler only matches once id holds the new exchange's id.
            await c.Resolve<ITriggerService>().Subscribe<TickersUpdated>(subscriber, t => { if (t.ExchangeId == id) loaded.TrySetResult(true); });
            id = await c.Resolve<IExchangeRequestsService>().Add(account);
            // Gives the first tickers 30 s; if the delay finishes first, Assert.Same fails the
            // start and with it every test that awaits Bybit.
            Assert.Same(loaded.Task, await Task.WhenAny(loaded.Task, Task.Delay(30000)));
            // Dropping the subscription keeps later ticker updates from reaching a completion
            // source that is already done.
            c.Resolve<ITriggerService>().UnsubscribeFromAll(subscriber);

            // The server is started here only when nothing else has set up the keep-alive hook;
            // the returned task is discarded and WaitForServer does the waiting.
            if (Global.EnsureHttpServerAlive == null) _ = ServerLifecycle.StartServer();
            await Global.WaitForServer();
            // Polls up to 50 times at 100 ms, about 5 s, for the discovery file; it does not fail
            // if the file never appears.
            for (int i = 0; i < 50 && !File.Exists(Path.Combine(DataDir, BridgeDiscovery.DiscoveryFileName)); i++) await Task.Delay(100);
            return id;
        }

        /// <summary>
        /// Builds the URL as the server's base plus "/mcp" plus path, so "/status" becomes
        /// "&lt;server&gt;/mcp/status". With token false the Authorization header is left out,
        /// which is how the refusal cases are reached. The reply text is always parsed as a JSON
        /// object, error replies included.
        /// </summary>
        private static async Task<JObject> Http(string method, string path, string body = null, bool token = true)
        {
            string url = global::RalroRel.HttpServer.HttpServer.Url + "/mcp" + path;
            using var client = body == null ? new global::RalroRel.HttpClient(url, method) : new global::RalroRel.HttpClient(url, method, body, "application/json");
            if (token) client.AddRequestHeader("Authorization", "Bearer " + McpBridgeHost.GetToken());
            await client.GetResponseAsync(true);
            return JObject.Parse(client.ResponseText);
        }

        /// <summary>
        /// Parameters default to an empty object, so "params" is always present in the envelope.
        /// </summary>
        private static Task<JObject> Rpc(int id, string method, JObject parameters = null) =>
            Http("POST", "/rpc", new JObject { ["jsonrpc"] = "2.0", ["id"] = id, ["method"] = method, ["params"] = parameters ?? new JObject() }.ToString());

        /// <summary>
        /// Always uses id 9 and parses the text of the first content item as JSON; a tool whose
        /// reply has no content or non-JSON text makes this throw.
        /// </summary>
        private static async Task<JObject> Tool(string name, JObject args) => JObject.Parse((string)(await Rpc(9, "tools/call", new JObject { ["name"] = name, ["arguments"] = args }))["result"]["content"][0]["text"]);

        [Fact]
        public async Task HttpBridgeNeedsTheTokenAndAnswersStatusToolsAndRpc()
        {
            string bybit = await Bybit.Value;
            // Both the GET status route and the POST RPC route refuse a request that carries no
            // token.
            Assert.Equal("UNAUTHORIZED", (string)(await Http("GET", "/status", token: false))["error"]);
            Assert.Equal("UNAUTHORIZED", (string)(await Http("POST", "/rpc", "{\"jsonrpc\":\"2.0\",\"id\":1,\"method\":\"tools/list\"}", false))["error"]);
            // With a valid token but the bridge switched off, the reply is MCP_DISABLED instead of
            // UNAUTHORIZED; Enabled is switched back on before any other check.
            Settings.Enabled = false;
            Assert.Equal("MCP_DISABLED", (string)(await Http("GET", "/status"))["error"]);
            Settings.Enabled = true;

            var status = await Http("GET", "/status");
            Assert.True((bool)status["ok"]);
            Assert.Contains(status["exchanges"], e => (string)e["id"] == bybit && (string)e["name"] == "Mcp Bybit");
            Assert.Equal("qualafen", (string)(await Rpc(1, "initialize", new JObject { ["protocolVersion"] = "2025-06-18" }))["result"]["serverInfo"]["name"]);
            var tools = (await Rpc(2, "tools/list"))["result"]["tools"].Select(t => (string)t["name"]).ToList();
            Assert.Contains("qualafen_markets", tools);
            // The tool list served over RPC must match the tools cache file in the data folder
            // name for name and in the same order.
            Assert.Equal(tools, BridgeDiscovery.Read<JArray>(DataDir, BridgeDiscovery.ToolsCacheFileName).Select(t => (string)t["name"]));

            var exchange = (await Tool("qualafen_exchanges", new JObject()))["exchanges"].Single(e => (string)e["id"] == bybit);
            Assert.NotEmpty(exchange["resolutions"]);
            // The /tool/{name} route takes the tool's arguments as the raw body, without a
            // JSON-RPC envelope. The lower-case "btc" and "usdt" must still narrow the result to
            // exactly one market.
            var markets = await Http("POST", "/tool/qualafen_markets", new JObject { ["exchangeId"] = bybit, ["query"] = "btc", ["quote"] = "usdt" }.ToString());
            // The expected market id comes from the market service directly, so the tool's id is
            // checked against the app's own data.
            var btc = (await TestContainer.Container.Resolve<IMarketRequestsService>().GetMarkets(bybit)).Single(m => m.Symbol == "BTCUSDT");
            Assert.Equal(btc.Id, (string)markets["markets"].Single()["id"]);
            var tickers = await Tool("qualafen_tickers", new JObject { ["exchangeId"] = bybit, ["symbols"] = "BTCUSDT" });
            Assert.True((decimal)tickers["tickers"].Single()["price"] > 0);
            // An unknown exchange id comes back as an "error" field inside the tool's text, not as
            // an RPC-level error.
            Assert.Equal("NOT_FOUND", (string)(await Tool("qualafen_markets", new JObject { ["exchangeId"] = "nope" }))["error"]);
        }

        [Fact]
        public async Task WriteToolsCreateAWorkspaceAndAnAlertOnlyWhenWritesAreOn()
        {
            string bybit = await Bybit.Value;
            // Enabled is set again because the other test in this class switches it off and back
            // on.
            Settings.Enabled = true;
            Settings.WriteEnabled = false;
            // Called through Rpc rather than Tool so the isError flag of the result can be read;
            // the refusal text is only searched, not parsed.
            var refused = await Rpc(3, "tools/call", new JObject { ["name"] = "qualafen_create_workspace", ["arguments"] = new JObject { ["name"] = "Mcp refused" } });
            Assert.True((bool)refused["result"]["isError"]);
            Assert.Contains("WRITE_DISABLED", (string)refused["result"]["content"][0]["text"]);
            Settings.WriteEnabled = true;

            var created = await Tool("qualafen_create_workspace", new JObject { ["name"] = "Mcp grid", ["rows"] = 2, ["columns"] = 3 });
            var workspaces = await TestContainer.Container.Resolve<IWorkspaceRequestService>().GetAll();
            // The refused call must not have left a workspace behind.
            Assert.DoesNotContain(workspaces, w => w.Name == "Mcp refused");
            var workspace = workspaces.Single(w => w.Id == (string)created["workspaceId"]);
            Assert.Equal(("Mcp grid", 2, 3), (workspace.Name, workspace.Rows, workspace.Columns));

            string btc = (string)(await Tool("qualafen_markets", new JObject { ["exchangeId"] = bybit, ["query"] = "BTCUSDT" }))["markets"][0]["id"];
            // A target of 10,000,000 lies far above the BTC price, and the test expects the stored
            // alert's direction to be Up.
            var alert = await Tool("qualafen_create_alert", new JObject { ["exchangeId"] = bybit, ["marketId"] = btc, ["type"] = "crossing", ["targetPrice"] = 10000000, ["message"] = "moon" });
            var stored = (CrossingAlert)await TestContainer.Container.Resolve<IAlertRequestsService>().Get((string)alert["alert"]["id"]);
            Assert.Equal((10000000m, Ixvanix.Models.Enums.AlertDirection.Up, "moon", btc), (stored.TargetPrice, stored.AlertDirection.Value, stored.OptionalMessage, stored.MarketId));
            Assert.Contains((await Tool("qualafen_alerts", new JObject { ["marketId"] = btc }))["alerts"], a => (string)a["id"] == stored.Id && (string)a["type"] == "crossing");
            // "moving" is not accepted as an alert type and gives INVALID_ARGUMENT.
            Assert.Equal("INVALID_ARGUMENT", (string)(await Tool("qualafen_create_alert", new JObject { ["exchangeId"] = bybit, ["marketId"] = btc, ["type"] = "moving" }))["error"]);
        }

        [Fact]
        public async Task StdioProcessForwardsToTheRunningAppAndListsToolsWithoutIt()
        {
            string bybit = await Bybit.Value;
            Settings.Enabled = true;
            // --test-mode: the proxy's data folder is <working folder>/../../TestData (McpLauncher); the app's discovery file goes there.
            string root = TestContainer.TempDir(), work = Path.Combine(root, "a", "b");
            Directory.CreateDirectory(work);
            Directory.CreateDirectory(Path.Combine(root, "TestData"));
            // Copying the running app's discovery file is what lets the proxy find the HTTP server
            // and forward to it; the second run below gets no such file.
            File.Copy(Path.Combine(DataDir, BridgeDiscovery.DiscoveryFileName), Path.Combine(root, "TestData", BridgeDiscovery.DiscoveryFileName));
            // The three requests go in one run, so the replies come back in the same order and are
            // read by index.
            var replies = await RunStdio(work,
                "{\"jsonrpc\":\"2.0\",\"id\":1,\"method\":\"initialize\",\"params\":{\"protocolVersion\":\"2025-06-18\"}}",
                "{\"jsonrpc\":\"2.0\",\"id\":2,\"method\":\"tools/list\"}",
                "{\"jsonrpc\":\"2.0\",\"id\":3,\"method\":\"tools/call\",\"params\":{\"name\":\"qualafen_exchanges\",\"arguments\":{\"resolutions\":false}}}");
            Assert.Equal("qualafen", (string)replies[0]["result"]["serverInfo"]["name"]);
            Assert.Contains(replies[1]["result"]["tools"], t => (string)t["name"] == "qualafen_create_alert");
            // The tools/call was forwarded to the app and answered there, so the result is not
            // flagged as an error.
            Assert.False((bool)replies[2]["result"]["isError"]);
            Assert.Contains(JObject.Parse((string)replies[2]["result"]["content"][0]["text"])["exchanges"], e => (string)e["id"] == bybit);

            // A fresh folder with no TestData beside it gives the proxy no discovery file, so it
            // has to answer tools/list without the app.
            string alone = Path.Combine(TestContainer.TempDir(), "a", "b");
            Directory.CreateDirectory(alone);
            var tools = (await RunStdio(alone, "{\"jsonrpc\":\"2.0\",\"id\":1,\"method\":\"tools/list\"}"))[0]["result"]["tools"];
            // Without the app the catalogue still starts with qualafen_status.
            Assert.Equal("qualafen_status", (string)tools[0]["name"]);
            Assert.Equal(18, tools.Count()); // the catalogue without the automation tools
        }

        [Fact]
        public void ConnectWritesTheClientsConfigKeepingItsOtherServers()
        {
            // Neither the file nor its "client" folder exists yet, so the first Connect has to
            // create both.
            string config = Path.Combine(TestContainer.TempDir(), "client", "mcp.json");
            var client = new McpServerEntry { Id = "test", DisplayName = "Test client" };
            client.SetTransport(McpConnectionMode.Automatic);
            client.SetConfigPath(config);
            client.GetArgList().Add("mcp-stdio");
            Assert.True(McpConfigService.Connect(client).IsSuccess()); // no file yet: it is made
            // Replaces the file with one that has an unrelated key and a different server, so the
            // qualafen entry is gone and IsRegistered turns false.
            File.WriteAllText(config, "{\"theme\":\"dark\",\"mcpServers\":{\"other\":{\"command\":\"x\"}}}");
            Assert.False(McpConfigService.IsRegistered(client));

            Assert.True(McpConfigService.Connect(client).IsSuccess());
            Assert.True(McpConfigService.IsRegistered(client));
            var written = JObject.Parse(File.ReadAllText(config));
            // Connect merges its "qualafen" server into the file: the theme and the "other" server
            // survive, and the new entry carries the arguments from GetArgList.
            Assert.Equal(("dark", "x", "mcp-stdio"), ((string)written["theme"], (string)written["mcpServers"]["other"]["command"], (string)written["mcpServers"]["qualafen"]["args"][0]));
            // Disconnect removes only the qualafen entry; the next assertion shows "other" is
            // still there.
            Assert.True(McpConfigService.Disconnect(client).IsSuccess());
            Assert.False(McpConfigService.IsRegistered(client));
            Assert.NotNull(JObject.Parse(File.ReadAllText(config))["mcpServers"]["other"]);

            // A file that is not JSON makes Connect fail, and the file's text must be left exactly
            // as it was.
            File.WriteAllText(config, "not json");
            Assert.False(McpConfigService.Connect(client).IsSuccess());
            Assert.Equal("not json", File.ReadAllText(config));
        }

        private static async Task<List<JObject>> RunStdio(string workingDirectory, params string[] lines)
        {
            // The built app is found under StandInExchange.Root; RunStdio depends on that build
            // being present.
            string exe = Path.Combine(StandInExchange.Root, "QualaFen/bin/Debug/net48/QualaFen.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" --mcp-stdio --test-mode")
            {
                WorkingDirectory = workingDirectory, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            using var process = Process.Start(start);
            // Every request is written before stdin is closed; closing stdin gives the proxy end
            // of input, so it stops and its output can be read to the end.
            foreach (var line in lines) await process.StandardInput.WriteLineAsync(line);
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEndAsync();
            // The proxy gets 60 s to finish its output; if the delay wins, the test fails instead
            // of hanging.
            Assert.Same(output, await Task.WhenAny(output, Task.Delay(60000)));
            process.WaitForExit();
            // Each non-empty output line must be a whole JSON object, one reply per line.
            return (await output).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(JObject.Parse).ToList();
        }
    }
}
