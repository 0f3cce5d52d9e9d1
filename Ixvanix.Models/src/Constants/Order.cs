/*
 * Holds three shared string names, each read from StringTable once, when the class is first
 * initialized.
 */
using System;

namespace Ixvanix.Models.Constants
{
    public static class Order
    {
        public static String OrderCreator = StringTable.Get(134804950);
        public static String OrderViewModel = StringTable.Get(134804933);
        public static String OrderCreatorViewModel = StringTable.Get(134804990);
    }
}
