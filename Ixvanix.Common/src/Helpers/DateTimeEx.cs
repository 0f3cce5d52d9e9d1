/*
 * Exposes the current UTC time through one property that DateUtils reads; Init does nothing.
 */
using System;

namespace Ixvanix.Common.Helpers
{
    public static class DateTimeEx
    {
        public static void Init()
        {
        }

        public static DateTime UtcNow
        {
            get
            {
                return DateTime.UtcNow;
            }
        }
    }
}
