/*
 * Fills a symbol template from a market, putting base and quote symbols in place of {0} and {1},
 * lower-cased for the !lower forms; with BTC and USDT, "{0!lower}{1}" gives "btcUSDT".
 */
using System;
using System.Windows;
using Ixvanix.Models.Models;

public static class MarketSymbolFormatter
{
    public static string ApplyTemplate(Market market, string template)
    {
        return template
            .Replace("{0!lower}", market.BaseSymbol.ToLower())
            .Replace("{1!lower}", market.QuoteSymbol.ToLower())
            .Replace("{0}", (market.BaseSymbol))
            .Replace("{1}", (market.QuoteSymbol));
    }
}
