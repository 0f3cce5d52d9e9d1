/*
 * Lists eight market order support levels; Full, not None, is zero and so the default.
 */
namespace Ixvanix.Models.Models.Exchanges
{
    public enum MarketOrderSupportMode
    {
        Full,
        AmountOnly,
        TotalOnly,
        TotalForBuyAmountForSell,
        None,
        Both,
        BaseAndQuote,
        OrderPlaceOnly,
    }
}
