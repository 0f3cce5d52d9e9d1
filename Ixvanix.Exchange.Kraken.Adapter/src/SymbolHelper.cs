using System.Collections.Generic;

namespace Ixvanix.Exchange.Kraken
{
    /// <summary>
    /// Turns Kraken's asset codes (XBT, XDG) into the common ones; other codes pass upper-cased.
    /// </summary>
    public static class SymbolHelper
    {
        private static readonly Dictionary<string, string> Common = new Dictionary<string, string> { ["XBT"] = "BTC", ["XDG"] = "DOGE" };

        public static string ToGeneralSymbol(this string symbol) => Common.TryGetValue(symbol.ToUpper(), out var s) ? s : symbol.ToUpper();

        public static string NormalizeBase(string symbol) => symbol.ToGeneralSymbol();

        public static string NormalizeQuote(string symbol) => symbol.ToGeneralSymbol();
    }
}
