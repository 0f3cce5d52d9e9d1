/// <summary>
/// Stand-in for the hidden-string decoder: its data is not in the tree, so GetString returns a
/// token made from the id alone (the same for every call). It decodes nothing and holds no text.
/// </summary>
internal static class StringDecoder
{
    internal static string GetString(int id) => "s" + id.ToString("x8");
}
