/*
 * Holds one shared string key, read from StringTable when the class is first used.
 */
using System;

namespace Ixvanix.Models.Constants
{
    public static class RegistrationKey
    {
        public static String Account = StringTable.Get(134804890);
    }
}
