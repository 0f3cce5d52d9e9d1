/*
 * Turns one JSON-RPC request string into one response string for an MCP client. Server identity
 * and logging come from the host, while tool schemas and execution come from the tool set. Handle
 * parses the body, dispatches on the method name, and wraps each outcome with Result or Error into
 * a compact JSON-RPC 2.0 envelope. Tool outcomes go back as indented text inside a content array,
 * with isError set from the tool result. The class keeps only the two references from its
 * constructor, so calls share no per-request state.
 */
using Newtonsoft.Json.Linq;

namespace Mcp.Bridge
{
    /// <summary>
    /// MCP JSON-RPC protocol layer, host-agnostic. The bridged host provides IMcpHost/IMcpToolSet;
    /// this handles initialize, tools/list, tools/call, and notifications.
    /// </summary>
    public class McpRpc
    {
        public const string ProtocolVersion = "2025-06-18";
        private readonly IMcpHost host;
        private readonly IMcpToolSet tools;

        public McpRpc(IMcpHost host, IMcpToolSet tools)
        {
            this.host = host;
            this.tools = tools;
        }

        /// <summary>Handle one JSON-RPC message; returns the response JSON, or null for a notification.</summary>
        public async System.Threading.Tasks.Task<string> Handle(string body)
        {
            JObject req;
            // Unparseable input, including a body whose top level is not a JSON object, yields
            // code -32700 with a null id, since no id could be read.
            try { req = JObject.Parse(body); }
            catch (System.Exception)
            {
                return Error(null, -32700, "parse error");
            }

            string method = McpEnvelope.Str(req, "method");
            JToken idTok = req["id"];
            // An absent id and an explicit JSON null both mark the message as a notification; the
            // flag is only consulted in the unknown-method branch below.
            bool isNotification = idTok == null || idTok.Type == JTokenType.Null;

            switch (method)
            {
                case "initialize":
                    return Result(idTok, new JObject
                    {
                        { "protocolVersion", NegotiateProtocolVersion(req) },
                        { "serverInfo", new JObject { { "name", host.ServerName }, { "version", host.AppVersion } } },
                        { "capabilities", new JObject { { "tools", new JObject() } } }
                    });
                case "notifications/initialized":
                    return Result(idTok, new JObject());
                case "tools/list":
                    return Result(idTok, new JObject { { "tools", tools.Schemas } });
                case "tools/call":
                {
                    JToken p = req["params"];
                    string name = McpEnvelope.Str(p, "name");
                    JObject result;
                    // A tool exception is logged and turned into a TOOL_ERROR failure object, so a
                    // failing tool still produces a normal JSON-RPC result rather than an error
                    // response.
                    try { result = await tools.Invoke(name, p != null ? p["arguments"] : null).ConfigureAwait(false); }
                    catch (System.Exception ex)
                    {
                        host.Log("Tool " + name + " failed", ex);
                        result = McpEnvelope.Fail("TOOL_ERROR", ex.Message);
                    }
                    // The tool's JSON object is serialized into a single text item; isError is
                    // true whenever McpEnvelope.IsOk rejects it, including the caught-exception
                    // case.
                    return Result(idTok, new JObject
                    {
                        { "content", new JArray { new JObject
                            {
                                { "type", "text" },
                                { "text", result.ToString(Newtonsoft.Json.Formatting.Indented) }
                            } } },
                        { "isError", !McpEnvelope.IsOk(result) }
                    });
                }
                default:
                    // Any other notifications/ method gets no reply even if it carries an id,
                    // while an unknown method gets -32601 only when an id is present.
                    if (method != null && method.StartsWith("notifications/", System.StringComparison.Ordinal))
                    {
                        return null;
                    }
                    return isNotification ? null : Error(idTok, -32601, "method not found: " + method);
            }
        }

        private static string NegotiateProtocolVersion(JObject req)
        {
            // A non-empty params.protocolVersion from the client is echoed back unchanged;
            // otherwise the version comes from the resource lookup.
            string requested = McpEnvelope.Str(req["params"], "protocolVersion");
            if (!string.IsNullOrEmpty(requested))
            {
                return requested;
            }
            return ResourceStringDecoder.Resolve(351440905);
        }

        private static string Result(JToken id, JObject result)
        {
            // A missing id is written as an explicit JSON null, so the envelope always has an id
            // member.
            return new JObject { { "jsonrpc", "2.0" }, { "id", id ?? JValue.CreateNull() }, { "result", result } }.ToString(Newtonsoft.Json.Formatting.None);
        }

        private static string Error(JToken id, int code, string message)
        {
            return new JObject { { "jsonrpc", "2.0" }, { "id", id ?? JValue.CreateNull() },
                { "error", new JObject { { "code", code }, { "message", message } } } }.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
