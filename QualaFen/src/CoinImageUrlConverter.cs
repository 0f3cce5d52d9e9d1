/*
 * Turns an asset identifier string into an image URL for binding. Null or empty input gives null.
 * Otherwise the converter resolves the coin-info service from the container and waits
 * synchronously for GetBasicAssetInfo. If there is no info or no medium image URL, it falls back
 * to a bundled circle image.
 */
using System;
using System.Globalization;
using Ixvanix.App.Views.Converters;
using Ixvanix.Common.Implementation;
using Ixvanix.Requests.Requests;
using Autofac;

internal sealed class CoinImageUrlConverter : ValueConverterMarkupExtension<CoinImageUrlConverter>
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var input = value as string;

        if (string.IsNullOrEmpty(input))
        {
            return null;
        }

        var requests = ContainerService.GetContainer().Resolve<ICoinInfoRequestsService>();
        var info = requests.GetBasicAssetInfo(input).Result;

        return info?.MediumImageUrl ?? "pack://application:,,,/QualaFen;component/Resources/Images/Other/circle.png";
    }
}
