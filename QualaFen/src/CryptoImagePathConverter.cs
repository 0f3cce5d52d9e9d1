using System;
using System.Globalization;
using Ixvanix.App.Views.Converters;

/// <summary>
/// Turns an image id string into a pack URI for a resource in the QualaFen assembly; anything else
/// gives null.
/// </summary>
internal sealed class CryptoImagePathConverter : ValueConverterMarkupExtension<CryptoImagePathConverter>
{
    public CryptoImagePathConverter() {}

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (!(value is string id))
        {
            return null;
        }

        return "pack://application:,,,/QualaFen;component/Resources/Images/Crypto/" + id;
    }
}
