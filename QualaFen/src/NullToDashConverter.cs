/*
 * Binding converter that shows "--" for null and passes every other value through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Markup;
using Ixvanix.App.Views.Converters;

public sealed class NullToDashConverter : ValueConverterMarkupExtension<NullToDashConverter>
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value ?? "--";
    }
}
