/*
 * Turns a bound date into relative human-readable text with Humanizer, and shows "--" when the
 * value is null.
 */
using System;
using System.Globalization;
using Ixvanix.App.Views.Converters;
using Humanizer;

public sealed class HumanizedDateConverter : ValueConverterMarkupExtension<HumanizedDateConverter>
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value != null ? ((DateTime)value).Humanize() : "--";
    }
}
