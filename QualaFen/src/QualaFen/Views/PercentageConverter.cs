/*
 * Formats decimals or doubles as two-decimal percentages, or "--" when the value is absent.
 */
using Ixvanix.App.Views.Converters;
using System;
using System.Windows;
namespace QualaFen.Views {
    public sealed class PercentageConverter : ValueConverterMarkupExtension<PercentageConverter> {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return "--";
            }
            // A boxed double fails this unbox and is formatted below; other types such as int
            // throw there. Formatting uses the current thread culture, not the culture argument.
            try
            {
                return ((decimal)value).ToString("0.00") + "%";
            }
            catch (Exception)
            {
            }
            return ((double)value).ToString("0.00") + "%";
        }
    }
}
