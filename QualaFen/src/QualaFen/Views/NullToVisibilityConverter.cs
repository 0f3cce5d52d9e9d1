/*
 * Collapses an element when the bound value is null and shows it for any other value, including
 * empty strings or zero.
 */
using System;
using System.Globalization;
using System.Windows;
using Ixvanix.App.Views.Converters;

namespace QualaFen.Views
{
    public sealed class NullToVisibilityConverter : ValueConverterMarkupExtension<NullToVisibilityConverter>
    {
        public NullToVisibilityConverter()
        {
        }

        public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Collapsed is used rather than Hidden, so a null value also frees the element's
            // layout space.
            return ((value == null) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible);
        }
    }
}
