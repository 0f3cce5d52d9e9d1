namespace Ixvanix.Common.Helpers
{
    public static class NumberExtensions
    {
        /// <summary>
        /// True when value lies in [from, to], both ends included.
        /// </summary>
        public static bool Between(this double value, double from, double to) => value >= from && value <= to;
    }
}
