/*
 * Holds one string constant, compiled into each caller as a const.
 */
namespace Ixvanix.Models.Constants
{
    public static class WndMessageName
    {
        public const string Open = "WND_IXVANIX_OPEN";
    }
}
