/*
 * Picks the localized label for a presets toggle: the hide text when the value is true, the show
 * text otherwise, including for null or non-bool input.
 */
using Ixvanix.App.Views.Converters;
using System;
using System.Windows.Data;
namespace QualaFen.Views {
    public sealed class ShowPresetsTextConverter : ValueConverterMarkupExtension<ShowPresetsTextConverter>, IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // As a multi-value converter only the first value counts; a null or empty array is
            // treated as null and so yields the show text.
            return this.Convert((values != null && values.Length != 0) ? values[0] : null, targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value as bool?).GetValueOrDefault())
            {
                return Ixvanix.Common.Localization.Loc.Get("Screener.ShowPresets");
            }
            return Ixvanix.Common.Localization.Loc.Get("Screener.HidePresets");
        }
    }
}
