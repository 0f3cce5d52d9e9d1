/*
 * Exposes the chart tool schemas and tool dispatch from McpTools through one shared IMcpToolSet
 * instance, forwarding each call unchanged.
 */
using System.Threading.Tasks;
using Mcp.Bridge;
using Newtonsoft.Json.Linq;

internal sealed class McpChartTools : IMcpToolSet
{
    private McpChartTools() { } // singleton; access via `Instance`

    public static readonly McpChartTools Instance = new McpChartTools();

    public JArray Schemas => McpTools.GetSchemas();

    public Task<JObject> Invoke(string methodName, JToken args) => McpTools.DispatchToolAsync(methodName, args);
}
