// Stand-in for the hidden string table: its data is not in the tree, so Get returns a token made
// from the id alone (the same for every call). It decodes nothing and holds no text.
internal static partial class StringTable
{
    [System.Flags]
    private enum Flags
    {
        None = 0,
        Initialized = 1
    }

    internal static string Get(int id)
    {
        return _cache.GetOrAdd(id, i => "s" + i.ToString("x8"));
    }
}
