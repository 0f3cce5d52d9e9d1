/*
 * Builds the list of selectable time zones from a fixed set of IANA ids. Each id is converted to a
 * Windows id through TimeZoneConverter, and its base UTC offset is read from the system. Ids that
 * fail conversion or lookup are left out. At most one item is flagged as local: a Windows id match
 * with the system zone, else the first base-offset match, else Etc/UTC. GetLocalTimezone and
 * FindTimezone rebuild the whole list on each call.
 */
using Ixvanix.Models.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using TimeZoneConverter;

public static class TimezoneHelper
{
    /// <summary>
    /// Order here matters only for picking the offset match; the returned list is re-sorted.
    /// </summary>
    private static readonly string[] TimezoneIds = new[]
    {
        "Etc/UTC",
        "Africa/Cairo",
        "Africa/Casablanca",
        "Africa/Johannesburg",
        "Africa/Lagos",
        "Africa/Nairobi",
        "Africa/Tunis",
        "America/Anchorage",
        "America/Argentina/Buenos_Aires",
        "America/Bogota",
        "America/Caracas",
        "America/Chicago",
        "America/El_Salvador",
        "America/Juneau",
        "America/Lima",
        "America/Los_Angeles",
        "America/Mexico_City",
        "America/New_York",
        "America/Phoenix",
        "America/Santiago",
        "America/Sao_Paulo",
        "America/Toronto",
        "America/Vancouver",
        "Asia/Astana",
        "Asia/Ashkhabad",
        "Asia/Bahrain",
        "Asia/Bangkok",
        "Asia/Chongqing",
        "Asia/Colombo",
        "Asia/Dhaka",
        "Asia/Dubai",
        "Asia/Ho_Chi_Minh",
        "Asia/Hong_Kong",
        "Asia/Jakarta",
        "Asia/Jerusalem",
        "Asia/Karachi",
        "Asia/Kabul",
        "Asia/Kathmandu",
        "Asia/Kolkata",
        "Asia/Kuala_Lumpur",
        "Asia/Kuwait",
        "Asia/Manila",
        "Asia/Muscat",
        "Asia/Nicosia",
        "Asia/Qatar",
        "Asia/Riyadh",
        "Asia/Seoul",
        "Asia/Shanghai",
        "Asia/Singapore",
        "Asia/Taipei",
        "Asia/Tehran",
        "Asia/Tokyo",
        "Asia/Yangon",
        "Atlantic/Azores",
        "Atlantic/Reykjavik",
        "Australia/Adelaide",
        "Australia/Brisbane",
        "Australia/Perth",
        "Australia/Sydney",
        "Europe/Amsterdam",
        "Europe/Athens",
        "Europe/Belgrade",
        "Europe/Berlin",
        "Europe/Bratislava",
        "Europe/Brussels",
        "Europe/Bucharest",
        "Europe/Budapest",
        "Europe/Copenhagen",
        "Europe/Dublin",
        "Europe/Helsinki",
        "Europe/Istanbul",
        "Europe/Lisbon",
        "Europe/London",
        "Europe/Luxembourg",
        "Europe/Madrid",
        "Europe/Malta",
        "Europe/Moscow",
        "Europe/Oslo",
        "Europe/Paris",
        "Europe/Prague",
        "Europe/Riga",
        "Europe/Rome",
        "Europe/Stockholm",
        "Europe/Tallinn",
        "Europe/Vienna",
        "Europe/Vilnius",
        "Europe/Warsaw",
        "Europe/Zurich",
        "Pacific/Auckland",
        "Pacific/Chatham",
        "Pacific/Fakaofo",
        "Pacific/Honolulu",
        "Pacific/Norfolk",
        "US/Mountain"
    };

    public static List<TimezoneItem> GetTimezoneItems()
    {
        var result = new List<TimezoneItem>();
        var localSystemTz = TimeZoneInfo.Local;
        TimezoneItem systemMatch = null;
        // Base offsets ignore daylight saving, so offset matching compares standard-time offsets
        // only.
        var localOffset = localSystemTz.BaseUtcOffset;

        foreach (var tzId in TimezoneIds)
        {
            string windowsId;
            TimeSpan offset;
            try
            {
                windowsId = TZConvert.IanaToWindows(tzId);
                var tzInfo = TimeZoneInfo.FindSystemTimeZoneById(windowsId);
                offset = tzInfo.BaseUtcOffset;
            }
            catch
            {
                // Any failure in conversion or system lookup drops just that id and the loop goes
                // on.
                continue;
            }

            var item = new TimezoneItem
            {
                IanaId = tzId,
                WindowsId = windowsId,
                UtcOffset = offset,
                DisplayName = BuildDisplayName(tzId, offset),
                IsLocal = false
            };
            result.Add(item);

            // An exact Windows id match always overwrites an earlier pick, even one from an offset
            // match. When several IANA ids map to the system's Windows id, the last one listed
            // wins. An offset match only fills an empty slot.
            if (windowsId == localSystemTz.Id)
                systemMatch = item;
            else if (systemMatch == null && offset == localOffset)
                systemMatch = item;
        }

        if (systemMatch != null)
            systemMatch.IsLocal = true;
        else
        {
            // If nothing matched and Etc/UTC was dropped, no item is flagged and GetLocalTimezone
            // returns null.
            var fallback = result.FirstOrDefault(r => r.IanaId == "Etc/UTC");
            if (fallback != null) fallback.IsLocal = true;
        }

        // Sorted west to east by base offset, ties broken by display name.
        return result.OrderBy(x => x.UtcOffset).ThenBy(x => x.DisplayName).ToList();
    }

    public static TimezoneItem GetLocalTimezone()
    {
        return GetTimezoneItems().FirstOrDefault(t => t.IsLocal);
    }

    public static TimezoneItem FindTimezone(string ianaId)
    {
        return GetTimezoneItems().FirstOrDefault(t => t.IanaId == ianaId);
    }

    private static string BuildDisplayName(string ianaId, TimeSpan offset)
    {
        double totalHours = offset.TotalHours;
        // Negative offsets get their minus sign from the number itself, so only "+" is added. Zero
        // yields "+0".
        string sign = totalHours >= 0 ? "+" : "";
        string formatted;
        // Example: +5:30 gives TotalHours 5.5, truncated to 5, and Minutes 30, so "(UTC+5:30)
        // Asia/Kolkata". For -3:30, the cast gives -3 and Abs turns Minutes -30 into "30", giving
        // "-3:30".
        if (offset.Minutes != 0)
            formatted = $"{sign}{(int)totalHours}:{Math.Abs(offset.Minutes):D2}";
        else
            formatted = $"{sign}{(int)totalHours}";
        return $"(UTC{formatted}) {ianaId}";
    }
}
