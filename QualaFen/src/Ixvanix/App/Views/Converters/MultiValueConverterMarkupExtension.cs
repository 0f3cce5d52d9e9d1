using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Ixvanix.App.Views.Converters
{
    /// <summary>
    /// Multi-value counterpart of <see cref="ValueConverterMarkupExtension{T}"/>. Provides a single
    /// <see cref="IMultiValueConverter"/> instance that can be used as a markup extension in XAML.
    /// </summary>
    /// <typeparam name="T">Type of the converter.</typeparam>
    public abstract class MultiValueConverterMarkupExtension<T> : MarkupExtension, IMultiValueConverter
        where T : class, new()
    {
        /// <summary>
        /// The Converter instance, create once and store forever.
        /// </summary>
        static T _mConverter;

        /// <summary>
        /// The convert method for the converter.
        /// </summary>
        /// <param name="values">The value to be converted.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The optional parameter.</param>
        /// <param name="culture">The culture that is used to convert the value.</param>
        /// <returns>The converted value.</returns>
        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// Provides a single instance of the current converter.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns>A single instance of converter for current converter type.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // One instance per closed generic type, shared by every XAML use, so converters must
            // hold no per-binding state; the lazy check is not locked, so concurrent first calls
            // can create extra instances.
            return _mConverter ?? (_mConverter = new T());
        }

        /// <summary>
        /// The convert back method for the converter, currently not implemented.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The optional parameter.</param>
        /// <param name="culture">The culture that is used to convert back the value.</param>
        /// <returns>The converted result.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Usable only in one-way bindings; a two-way binding throws here.
            throw new NotImplementedException();
        }
    }
}
