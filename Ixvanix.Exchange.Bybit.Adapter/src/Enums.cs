using System.ComponentModel.DataAnnotations;

namespace Ixvanix.Exchange.Bybit.Enums
{
    /// <summary>
    /// v5 REST paths, joined to Api.Endpoint; the category follows.
    /// </summary>
    public enum EndPoints
    {
        [Display(Name = "v5/market/instruments-info?category=")] INSTRUMENTS,
        [Display(Name = "v5/market/tickers?category=")] TICKERS,
        [Display(Name = "v5/market/kline?category=")] KLINE,
    }
}
