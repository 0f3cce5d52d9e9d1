/*
 * Converts a version string into localized text. A non-empty string gives
 * "Common.NewVersionAvailable" with the version as its argument; anything else gives
 * "Common.NoNewVersion".
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Ixvanix.App.Views.Converters;
using Ixvanix.Common.Localization;

namespace QualaFen.Views;

public sealed class NewVersionConverter : ValueConverterMarkupExtension<NewVersionConverter>, IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // In the multi-value form only the first value counts, and a null or empty array is
        // treated as null.
        return Convert(values != null && values.Length > 0 ? values[0] : null, targetType, parameter, culture);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // Works one way only.
        throw new NotSupportedException();
    }

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string version && !string.IsNullOrEmpty(version))
        {
            return Loc.Get("Common.NewVersionAvailable", new object[] { version });
        }

        return Loc.Get("Common.NoNewVersion");
    }
}
