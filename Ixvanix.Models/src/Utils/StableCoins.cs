using System;
using System.Collections.Generic;

namespace Ixvanix.Models.Utils
{
    /// <summary>
    /// Tells stable coins (pegged to a currency) from other assets, for charts and lists that leave them out.
    /// </summary>
    public static class StableCoins
    {
        private static readonly HashSet<string> Known = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "USDT", "USDC", "BUSD", "DAI", "TUSD", "USDP", "FDUSD", "PYUSD", "USDD", "GUSD", "UST", "USTC", "EURT", "EURC", "USDE"
        };

        public static bool IsStableCoin(string symbol) => symbol != null && Known.Contains(symbol);

        /// <summary>
        /// A known stable coin, or one whose 24 h range stayed under 1 % of its high with a change under 1 %.
        /// </summary>
        public static bool IsLikelyStableCoin(string baseSymbol, decimal? high, decimal? low, decimal? change) =>
            IsStableCoin(baseSymbol) || (high > 0 && low > 0 && (high - low) / high < 0.01m && Math.Abs(change ?? 0) < 1m);
    }
}
