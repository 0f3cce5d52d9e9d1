/*
 * Serves the MCP bridge on the local HTTP listener under the id "mcp", with REST routes and one
 * JSON-RPC route. Every route first calls McpBridgeHost.IsRequestAuthorized and answers
 * UNAUTHORIZED without reading the body when the check fails. REST calls go through Rest, which
 * dispatches by tool name to McpTools with a JObject of arguments and writes the result as
 * indented JSON. The /rpc route passes the raw body to a single McpRpc that is built lazily.
 */
using Mcp.Bridge;
using RalroRel.HttpServer;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace Ixvanix.App.Services.HttpHandlers
{
    /// <summary>
    ///     The MCP bridge endpoint on the app's local HTTP listener. One registered tool set, two ways in:
    ///     - REST: <c>GET /status</c>, <c>POST /tool/{name}</c> (arguments = JSON body).
    ///     - JSON-RPC 2.0: <c>POST /rpc</c>, handled by <see cref="McpRpc" />.
    /// </summary>
    internal class McpHttpController : IHttpController
    {
        public string HttpRequestHandlerId => "mcp";

        /// <summary>
        /// Built on the first /rpc request and then reused by every controller instance, because
        /// the field is static.
        /// </summary>
        private static McpRpc Protocol => _protocol ??= new McpRpc(McpBridge.Host, McpChartTools.Instance);
        private static McpRpc _protocol;

        public Task LogRequestError(Exception exception)
        {
            ErrorLogger.LogError("MCP bridge", exception);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Status is the "qualafen_status" tool run with empty arguments, so it gets the same
        /// authorization and error handling.
        /// </summary>
        [HttpMethod("GET", "/status")]
        public Task Status(HttpRequestArgs args) => Rest(args, "qualafen_status", new JObject());

        [HttpMethod("POST", "/tool/{name}")]
        public Task InvokeTool(HttpRequestArgs args)
            => Rest(args, args.Request.BoundVariables["name"], Body(args));

        [HttpMethod("POST", "/rpc")]
        public async Task Rpc(HttpRequestArgs args)
        {
            if (!McpBridgeHost.IsRequestAuthorized(args))
            {
                McpBridgeHost.WriteError(args, "UNAUTHORIZED", null);
                return;
            }

            // The raw body goes to McpRpc unparsed; parsing and JSON-RPC framing happen inside
            // Handle.
            string response = await Protocol.Handle(args.Request.GetContentBody());

            // A null response from Handle is written as an empty body with a JSON content type.
            args.Response.WriteString(response ?? string.Empty, "application/json; charset=utf-8");
        }

        /// <summary>
        /// Shared REST path: authorize, dispatch, then write the result. Any exception from the
        /// tool is logged with the tool name and returned as INTERNAL with the exception message.
        /// </summary>
        private static async Task Rest(HttpRequestArgs args, string tool, JObject arguments)
        {
            if (!McpBridgeHost.IsRequestAuthorized(args))
            {
                McpBridgeHost.WriteError(args, "UNAUTHORIZED", null);
                return;
            }

            try
            {
                JObject output = await McpTools.DispatchToolAsync(tool, arguments);
                McpBridgeHost.WriteJson(args, output.ToString(Newtonsoft.Json.Formatting.Indented));
            }
            catch (Exception exception)
            {
                ErrorLogger.LogError("MCP bridge: " + tool, exception);
                McpBridgeHost.WriteError(args, "INTERNAL", exception.Message);
            }
        }

        /// <summary>
        /// An empty, whitespace-only or unparsable body gives an empty JObject. JObject.Parse also
        /// throws on a JSON array, so a body of [1,2] runs the tool with no arguments rather than
        /// failing.
        /// </summary>
        private static JObject Body(HttpRequestArgs args)
        {
            try
            {
                string body = args.Request.GetContentBody();
                return string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            }
            catch (Exception)
            {
                return new JObject();
            }
        }
    }
}
