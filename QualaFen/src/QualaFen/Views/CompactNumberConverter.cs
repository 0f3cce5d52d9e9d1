/*
 * Shortens a decimal for display: below 1,000 it keeps up to two decimals, otherwise it divides
 * into K, M or B with one decimal, using the binding culture; any other first value gives an empty
 * string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
namespace QualaFen.Views {
    public sealed class CompactNumberConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object obj = values.ElementAtOrDefault(0);
            if (!(obj is decimal))
            {
                return string.Empty;
            }
            decimal value = (decimal)obj;
            // Bands use the absolute value so negatives match positives, e.g. -2,500,000 gives
            // -2.5M; rounding follows the band choice, so 999,999 gives 1000K.
            decimal magnitude = Math.Abs(value);
            if (magnitude < new decimal(1000))
            {
                return value.ToString("0.##", culture);
            }
            if (magnitude < new decimal(1000000))
            {
                return (value / new decimal(1000)).ToString("0.#", culture) + "K";
            }
            if (magnitude < new decimal(1000000000))
            {
                return (value / new decimal(1000000)).ToString("0.#", culture) + "M";
            }
            return (value / new decimal(1000000000)).ToString("0.#", culture) + "B";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
