/*
 * Runs McpStdioProxy over in-memory input and output against a data folder whose discovery file
 * points at a port where nothing listens. It checks that the proxy answers initialize and
 * tools/list on its own and fails tool calls. Host plays both IMcpHost and IMcpToolSet for
 * BridgeDiscovery: its DataDir says where the files are written, and its Schemas supply the one
 * cached tool.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Mcp.Bridge;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QualaFen.Tests.Mcp
{
    public class McpStdioProxyTests
    {
        sealed class Host : IMcpHost, IMcpToolSet
        {
            public string DataDir { get; set; }
            public string AppVersion => "1.0";
            public string ServerName => "qualafen";
            public bool Enabled => true;
            public bool WriteEnabled => true;
            public bool AutomationEnabled => false;
            /// <summary>
            /// Throwing from Log makes any message the bridge logs fail the test.
            /// </summary>
            public void Log(string message, Exception exception = null) => throw new Exception(message, exception);
            public JArray Schemas => new JArray(new JObject { ["name"] = "cached_tool" });
            public Task<JObject> Invoke(string methodName, JToken args) => throw new NotSupportedException();
        }

        [Fact]
        public async Task WithoutTheApp_AnswersFromToolsCache_AndFailsToolCalls()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mcp-proxy-" + Guid.NewGuid().ToString("N"));
            var discovery = new BridgeDiscovery(new Host { DataDir = dir });
            // The tools cache written here holds a single tool, cached_tool.
            discovery.WriteToolsCache(new Host());
            discovery.WriteDiscoveryFile(1, "http://127.0.0.1:1", "mcp"); // left behind: nothing listens there
            var output = new StringWriter();
            var input = new StringReader(
                "{\"jsonrpc\":\"2.0\",\"id\":1,\"method\":\"initialize\",\"params\":{\"protocolVersion\":\"2025-06-18\"}}\n" +
                "{\"jsonrpc\":\"2.0\",\"method\":\"notifications/cancelled\"}\n" +
                "{\"jsonrpc\":\"2.0\",\"id\":2,\"method\":\"tools/list\"}\n" +
                "{\"jsonrpc\":\"2.0\",\"id\":3,\"method\":\"tools/call\",\"params\":{\"name\":\"cached_tool\"}}\n");
            // The fallback lists a different tool, "fallback"; because the test expects
            // cached_tool, the cache must take precedence over the fallback when it exists.
            await McpStdioProxy.Run(new McpStdioProxy.ProxyOptions
            {
                DataDir = dir, ServerName = "qualafen", AppVersion = "2.0", ToolsFallback = () => new JArray(new JObject { ["name"] = "fallback" })
            }, input, output);

            string[] lines = output.ToString().Trim().Split('\n');
            // Four requests go in but three replies come out: the cancelled notification has no id
            // and gets no answer.
            Assert.Equal(3, lines.Length);
            Assert.Equal("qualafen", (string)JObject.Parse(lines[0])["result"]["serverInfo"]["name"]);
            // The protocol version in the reply comes from the request, not from AppVersion.
            Assert.Equal("2025-06-18", (string)JObject.Parse(lines[0])["result"]["protocolVersion"]);
            Assert.Equal("cached_tool", (string)JObject.Parse(lines[1])["result"]["tools"][0]["name"]);
            JObject call = JObject.Parse(lines[2]);
            Assert.Equal(3, (int)call["id"]);
            Assert.True((bool)call["result"]["isError"]);
            Assert.Contains("NOT_RUNNING", (string)call["result"]["content"][0]["text"]);
            // The temporary folder is deleted only after every assertion has passed.
            Directory.Delete(dir, true);
        }
    }
}
