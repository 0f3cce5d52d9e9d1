using System;
using System.Globalization;
using System.Windows;

namespace Ixvanix.App.Views.Converters
{
    /// <summary>
    /// Convert boolean values to Visibility enum
    /// </summary>
    /// <remarks>
    /// set <see cref="Visibility.Visible"/> when value equals true
    /// set <see cref="Visibility.Collapsed"/> when value equals false
    /// set <see cref="Visibility.Visible"/> when value equals false and
    /// parameter = "Invert"
    /// </remarks>
    public class BoolToVisibilityConverter : ValueConverterMarkupExtension<BoolToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a bool, including null, counts as false.
            bool input = value is bool && (bool)value;
            bool invert = parameter is string inputParam && inputParam == "Invert";
            // XOR flips the result only for the exact parameter "Invert": true gives Visible, or
            // Collapsed when inverted.
            return input ^ invert ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
