namespace Mcp.Bridge
{
    // Stand-in for the hidden resource-string accessor: its data is not in the tree, so Resolve returns
    // a token made from the id alone (the same for every call). It decodes nothing and holds no text.
    internal static class ResourceStringDecoder
    {
        internal static string Resolve(int id) => "r" + id.ToString("x8");
    }
}
