/*
 * Converts a market to "BASE / QUOTE" text, such as "BTC / USDT"; null or any non-market value
 * shows as "-".
 */
using Ixvanix.App.Views.Converters;
using Ixvanix.Models.Models;
using System;

public sealed class MarketPairConverter : ValueConverterMarkupExtension<MarketPairConverter>
{
    public override object Convert(object value, Type t, object p, System.Globalization.CultureInfo c)
    {
        if (value is not Market market)
        {
            return "-";
        }

        return $"{market.BaseSymbol} / {market.QuoteSymbol}";
    }
}
