/*
 * Static glue between the app's HTTP server and an MCP bridge. A BridgeDiscovery, created lazily,
 * holds the access token. Publishing writes a discovery file with the server's port and URL plus a
 * cache of the chart tools, and rotating replaces the token and then publishes again. Requests are
 * authorized by passing their Authorization header to the discovery object, and replies go out as
 * indented UTF-8 JSON.
 */
using System;
using System.Linq;
using Mcp.Bridge;
using Newtonsoft.Json;
using RalroRel.HttpServer;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

static class McpBridgeHost
{
    static BridgeDiscovery _discovery;

    /// <summary>
    /// Created on first use and reused afterwards.
    /// </summary>
    static BridgeDiscovery Discovery() =>
        _discovery ?? (_discovery = new BridgeDiscovery(McpBridge.Host));

    public static string GetToken()
    {
        return Discovery().Token;
    }

    public static void PublishDiscovery()
    {
        if (McpBridge.Enabled)
        {
            // The launcher copy is ensured only when the bridge is enabled, but the discovery file
            // is written either way.
            LauncherLocator.EnsureLauncherCopy();
        }

        // A port with no value is written as 0.
        Discovery().WriteDiscoveryFile(HttpServer.Port.GetValueOrDefault(), HttpServer.Url, "mcp", null);
        Discovery().WriteToolsCache(McpChartTools.Instance);
    }

    public static void RemoveDiscovery()
    {
        Discovery().DeleteDiscoveryFile();
    }

    public static void RotateAndPublish()
    {
        Discovery().RotateToken();
        PublishDiscovery();
    }

    public static bool IsRequestAuthorized(HttpRequestArgs context)
    {
        // Header names are matched case-insensitively, and a missing header fails without asking
        // the discovery object.
        HttpHeader header = context.Request.Headers.FirstOrDefault(h => h.Key.Equals("Authorization", StringComparison.OrdinalIgnoreCase));
        return header != null && Discovery().IsAuthorized(header.Value);
    }

    public static void WriteJson(HttpRequestArgs ctx, object body)
    {
        // A string body is taken as JSON that is already serialized and sent unchanged.
        string json = body as string
                      ?? JsonConvert.SerializeObject(body, Formatting.Indented);
        ctx.Response.WriteString(json, "application/json; charset=utf-8");
    }

    public static void WriteError(HttpRequestArgs ctx, string code, string message)
    {
        WriteJson(ctx, McpEnvelope.Fail(code, message).ToString(Formatting.Indented));
    }

}
