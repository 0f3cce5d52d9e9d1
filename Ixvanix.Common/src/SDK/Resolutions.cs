namespace Ixvanix.Common.SDK
{
    /// <summary>
    /// Resolution suffixes (no suffix means minutes) and the cache-key suffix of update markers.
    /// </summary>
    public static class Resolutions
    {
        public const string Day = "D";
        public const string Week = "W";
        public const string Month = "M";
        public const string UpdatedPostfix = "Updated_";
    }
}
