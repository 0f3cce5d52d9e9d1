/*
 * Translates order type strings between the exchange's upper-case wire names and the platform's
 * names for four types; every other value, including null, is returned unchanged, so plain types
 * such as LIMIT pass through both ways.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixvanix.Exchange.BinanceFutures.Misc;

public static class Helper
{
    public static string GetOrderType(string rawType)
    {
        switch (rawType)
        {
            case "TRAILING_STOP_MARKET":
                return "TrailingStopMarket";
            case "TRAILING_STOP":
                return "TakeProfitLimit";
            case "TAKE_PROFIT":
                return "TakeProfitMarket";
            case "STOP":
                return "StopLimit";
            default:
                return rawType;
        }
    }

    /// <summary>
    /// Reverses GetOrderType for the four mapped names; for example "StopLimit" becomes "STOP"
    /// here, and GetOrderType turns "STOP" back into "StopLimit".
    /// </summary>
    public static string GetNativeOrderType(string rawType)
    {
        switch (rawType)
        {
            case "TrailingStopMarket":
                return "TRAILING_STOP_MARKET";
            case "TakeProfitLimit":
                return "TRAILING_STOP";
            case "TakeProfitMarket":
                return "TAKE_PROFIT";
            case "StopLimit":
                return "STOP";
            default:
                return rawType;
        }
    }
}
