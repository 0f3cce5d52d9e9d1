/*
 * WPF value converter that turns an AssetLinkType into the English label shown for that kind of
 * link. Only the forward Convert direction is defined here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using Ixvanix.App.Views.Converters;
using Ixvanix.Models.Enums;

public sealed class AssetLinkTypeLabelConverter : ValueConverterMarkupExtension<AssetLinkTypeLabelConverter>
{
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // A value that is not an AssetLinkType, including null, is treated as the enum's zero
        // value. It gets that member's label if one of the cases below has the value zero, and
        // throws otherwise.
        switch (value is AssetLinkType linkType ? linkType : default(AssetLinkType))
        {
            case AssetLinkType.Explorer:
                return @"BlockChain Explorer";
            case AssetLinkType.Chat:
                return @"Chat";
            case AssetLinkType.Forum:
                return @"Forum";
            case AssetLinkType.HomePage:
                return @"Website";
            case AssetLinkType.Blog:
                return @"Blog";
            case AssetLinkType.Announcements:
                return @"Announcements";
            case AssetLinkType.Twitter:
                return @"Twitter";
            case AssetLinkType.Telegram:
                return @"Telegram";
            case AssetLinkType.Facebook:
                return @"Facebook";
            case AssetLinkType.SubReddit:
                return @"SubReddit";
            case AssetLinkType.CoinMarketCap:
                return @"CoinMarketCap";
            case AssetLinkType.CoinGecko:
                return @"CoinGecko";
            case AssetLinkType.LunarCrush:
                return @"LunarCrush";
            case AssetLinkType.Messari:
                return @"Messari";
            default:
                // Any AssetLinkType value without a case here, such as a newly added member or a
                // cast integer, throws instead of returning a fallback label.
                throw new ArgumentOutOfRangeException();
        }
    }
}
