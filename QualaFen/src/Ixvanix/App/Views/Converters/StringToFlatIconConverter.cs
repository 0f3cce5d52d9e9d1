using System;
using System.Globalization;
using EvtaRia.Controls;

namespace Ixvanix.App.Views.Converters
{
    /// <summary>
    /// The StringToFlatIconConverter class is used to convert a string to an icon.
    /// </summary>   
    public class StringToFlatIconConverter : ValueConverterMarkupExtension<StringToFlatIconConverter>
    {
        /// <summary>
        /// Converts an icon name to an icon.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>An icon for the given name, or <c>null</c> when the name is empty.</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string values become null and so give no icon rather than an exception.
            var iconSource = value as string;

            // Empty names are filtered out so FlatIcon.Get is never asked for an icon with no
            // name.
            if (string.IsNullOrEmpty(iconSource)) return null;

            return FlatIcon.Get(iconSource);
        }
    }
}
