/*
 * Converts between Unix-epoch timestamps, in seconds or milliseconds, and DateTime values, and
 * formats dates and TimeSpans as text with decoded format strings. The current time comes from
 * DateTimeEx.UtcNow.
 */
using System;

namespace Ixvanix.Common.Helpers
{
    public static class DateUtils
    {
        public static long GetTimestampInMiliseconds()
        {
            // The epoch is built from raw ticks, so the Unspecified kind of the 1970 date does not
            // matter. At 00:00:01.500 on that day the result is 1500.
            TimeSpan epoch = new TimeSpan(new DateTime(1970, 1, 1).Ticks);
            TimeSpan elapsed = new TimeSpan(DateTimeEx.UtcNow.Ticks) - epoch;
            return (long)elapsed.TotalMilliseconds;
        }

        public static long GetTimestampInSeconds()
        {
            TimeSpan epoch = new TimeSpan(new DateTime(1970, 1, 1).Ticks);
            TimeSpan elapsed = new TimeSpan(DateTimeEx.UtcNow.Ticks) - epoch;
            // The cast truncates, so 1.9 elapsed seconds gives 1.
            return (long)elapsed.TotalSeconds;
        }

        public static string SecondsTimestampToTzFormat(long val)
        {
            // Reads val as seconds in UTC, formats the date and appends a decoded suffix.
            return SecondsTimestampToDateTime(val, DateTimeKind.Utc).ToString(StringDecoder.GetString(-613376087)) + StringDecoder.GetString(-613376047);
        }

        public static long GetTimestamp(DateTime time)
        {
            // The kind is not converted, so a local DateTime yields seconds counted on the local
            // clock; fractions are truncated.
            return (long)time.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public static DateTime SecondsTimestampToDateTime(double unixTimeStamp, DateTimeKind kind = DateTimeKind.Utc)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0, kind);
            // kind only labels the result: 86400 gives 1970-01-02 00:00 tagged with that kind.
            return epoch.AddSeconds(unixTimeStamp);
        }

        public static DateTime MilisecondsTimestampToDateTime(double unixTimeStamp, DateTimeKind kind = DateTimeKind.Utc)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0, kind);
            return epoch.AddMilliseconds(unixTimeStamp);
        }

        public static string ToReadableString(this TimeSpan span)
        {
            string plural = StringDecoder.GetString(-613376087);
            // A unit appears only when the absolute span has a nonzero count of it, and it gets
            // the plural suffix unless the count is 1. For example, 1 day and 5 minutes fills the
            // day part without the suffix and the minute part with it.
            string formatted = string.Format(
                StringDecoder.GetString(-613376039),
                span.Duration().Days > 0
                    ? string.Format(StringDecoder.GetString(-613376010), span.Days, span.Days == 1 ? string.Empty : plural)
                    : string.Empty,
                span.Duration().Hours > 0
                    ? string.Format(StringDecoder.GetString(-613376031), span.Hours, span.Hours == 1 ? string.Empty : plural)
                    : string.Empty,
                span.Duration().Minutes > 0
                    ? string.Format(StringDecoder.GetString(-613376227), span.Minutes, span.Minutes == 1 ? string.Empty : plural)
                    : string.Empty,
                span.Duration().Seconds > 0
                    ? string.Format(StringDecoder.GetString(-613376248), span.Seconds, span.Seconds == 1 ? string.Empty : plural)
                    : string.Empty);

            // When the text ends with the decoded tail, two characters are cut off. If nothing is
            // left, a fixed decoded string is returned.
            if (formatted.EndsWith(StringDecoder.GetString(-613376219)))
            {
                formatted = formatted.Substring(0, formatted.Length - 2);
            }

            if (string.IsNullOrEmpty(formatted))
            {
                formatted = StringDecoder.GetString(-613376212);
            }

            return formatted;
        }
    }
}
