using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Ixvanix.App.Views.Converters
{
    /// <summary>
    /// Provides a single <see cref="IValueConverter"/> instance of T that can be used as a markup extension in XAML
    /// (twin of <see cref="MultiValueConverterMarkupExtension{T}"/>).
    /// </summary>
    public abstract class ValueConverterMarkupExtension<T> : MarkupExtension, IValueConverter
        where T : class, new()
    {
        static T _mConverter;

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _mConverter ?? (_mConverter = new T());
        }
    }
}
