using System;
using System.Globalization;
using System.Windows;

namespace Ixvanix.App.Views.Converters
{
    /// <summary>
    /// Convert boolean values to Visibility enum, inverted to <see cref="BoolToVisibilityConverter"/>
    /// </summary>
    public class BoolToVisibilityInvertedConverter : ValueConverterMarkupExtension<BoolToVisibilityInvertedConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a real false is Visible; null or a non-bool value is Collapsed, unlike the
            // plain converter's invert mode, which shows them.
            return value is bool && !(bool)value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
