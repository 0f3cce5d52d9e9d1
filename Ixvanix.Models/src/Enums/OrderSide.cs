/*
 * Lists the two order sides; Buy, being zero, is the default value.
 */
namespace Ixvanix.Models.Enums
{
    public enum OrderSide
    {
        Buy,
        Sell,
    }
}
