/*
 * Holds one time zone entry with its Iana and Windows identifiers, a display name, a local flag
 * and its UTC offset.
 */
using System;

namespace Ixvanix.Models.Models
{
    public class TimezoneItem
    {
        public string IanaId { get; set; }
        public string WindowsId { get; set; }
        public string DisplayName { get; set; }
        public bool IsLocal { get; set; }
        public TimeSpan UtcOffset { get; set; }

        /// <summary>
        /// Text form is DisplayName, which is null until a name is assigned.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
