/*
 * Multi-binding converter that formats a decimal price in values[0] using the symbol in values[1].
 * BTC and ETH get eight decimals and any other symbol two. Non-decimal values, or an empty symbol,
 * pass through unchanged, and any exception yields null.
 */
using System;
using System.Globalization;
using System.Windows.Markup;
using Ixvanix.App.Views.Converters;
using Ixvanix.Common.Helpers;

internal sealed class PriceFormatConverter : MultiValueConverterMarkupExtension<PriceFormatConverter>
{
    public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        try
        {
            var symbol = values[1] as string;
            var numberOfDecimals = 2;
            var value = values[0];
            if (value is decimal decimalValue)
            {
                if (string.IsNullOrEmpty(symbol))
                {
                    return value;
                }
                else
                {
                    if (symbol.EqualsCaseInsensitive("BTC") ||
                        symbol.EqualsCaseInsensitive("ETH"))
                    {
                        numberOfDecimals = 8;
                    }

                    var zeros = new string('0', numberOfDecimals);
                    // The value 1234.5 with "USD" gives "1234.50", and with "btc" gives
                    // "1234.50000000"; the current thread culture is used, not the culture
                    // argument.
                    return string.Format(@"{0:0." + zeros + "}", decimalValue);
                }
            }
            else
            {
                return value;
            }
        }
        catch (Exception)
        {
            return null;
        }
    }
}
