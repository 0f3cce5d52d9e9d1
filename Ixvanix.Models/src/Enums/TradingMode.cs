/*
 * Lists four trading modes; Spot, being zero, is the default value.
 */
namespace Ixvanix.Models.Enums
{
    public enum TradingMode
    {
        Spot,
        Futures,
        Demo,
        Bot,
    }
}
