/// <summary>
/// Stand-in for the hidden-string accessor: its data is not in the tree, so bb returns a token made
/// from the id alone (the same for every call). It decodes nothing and holds no text.
/// </summary>
internal static class StringLookup
{
    internal static string bb(int id) => "s" + id.ToString("x8");
}
