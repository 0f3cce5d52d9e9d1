using System.Linq;

internal static class StringArrayExtensions
{
    /// <summary>
    /// True when the list holds any entry (ImageCacheStartupHandler: a cache folder with files is not seeded again).
    /// </summary>
    public static bool HasAny(this string[] files) => files.Any();
}
