using System;
using System.Globalization;

namespace Ixvanix.App.Views.Converters
{
    /// <summary>
    /// The BooleanToWidthV2Converter class is used to convert a Nullable Boolean value to a value, used as Width.
    /// </summary>   
    public class BooleanToWidthV2Converter : ValueConverterMarkupExtension<BooleanToWidthV2Converter>
    {
        /// <summary>
        /// Converts the specified Boolean value.
        /// </summary>
        /// <param name="value">The Boolean value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The width as string</param>
        /// <param name="culture">The culture.</param>
        /// <returns>A width as double.</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return 0d;

            // Throws InvalidCastException when a non-null value is not a bool.
            if ((bool)value)
            {
                // Parsed with the current thread culture, not the converter's culture argument, so
                // "1.5" can fail or misread under a comma-decimal culture; no parameter gives 0.
                var result = double.Parse(parameter?.ToString() ?? "0");
                return result;
            }

            return 0d;
        }
    }
}
