/*
 * Value converter for XAML bindings that turns a CoinInfo into its medium image URL. It falls back
 * to a bundled circle image when the value is not a CoinInfo or has no medium URL.
 */
using MarkupExtensionCore = Ixvanix.App.Views.Converters.ValueConverterMarkupExtension<QualaFen.Views.CoinImageUrlConverter>;

using Ixvanix.Models.Models.AssetInfo;
using System;
using System.Globalization;

namespace QualaFen.Views
{
    sealed class CoinImageUrlConverter : MarkupExtensionCore
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as CoinInfo)?.MediumImageUrl
                ?? "pack://application:,,,/QualaFen;component/Resources/Images/Other/circle.png";
        }
    }
}
