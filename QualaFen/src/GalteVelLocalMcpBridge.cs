using Newtonsoft.Json.Linq;

/// <summary>
/// The app's tool list without a running app or container, for the stdio proxy to answer tools/list
/// before any tools cache exists. Lives in the app, as the catalogue does.
/// </summary>
internal static class GalteVelLocalMcpBridge
{
    public static JArray GetToolsDescriptor() => McpTools.Catalogue();
}
