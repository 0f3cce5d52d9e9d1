using System;
using System.Globalization;
using System.Windows.Data;

namespace EvtaRia.Converters
{
    /// <summary>Shows a DateTime in the time zone TimeZoneId (a Windows zone id); without one, in local time.</summary>
    public class DateTimeZone : IValueConverter
    {
        public static string TimeZoneId { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime time)) return value;
            var zone = TimeZoneId == null ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(TimeZoneId);
            return TimeZoneInfo.ConvertTime(time, zone);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
