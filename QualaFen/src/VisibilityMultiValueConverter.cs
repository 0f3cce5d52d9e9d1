/*
 * Combines a Visibility binding and a bool binding into one Visibility for a WPF multi-binding.
 * Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

public sealed class VisibilityMultiValueConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var visibility = values.ElementAtOrDefault(0) as Visibility?;
        var isEnabled = values.ElementAtOrDefault(1) as bool?;

        // Returns Visible only when the second value is a true bool and the first is Visible,
        // absent or not a Visibility. So {Hidden, true} or {Visible, false} give Collapsed, while
        // {null, true} gives Visible.
        return (visibility == Visibility.Visible || visibility == null) && isEnabled == true ? Visibility.Visible : Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
