/*
 * Lists three view layouts; FullScreen, being zero, is the default value.
 */
namespace Ixvanix.Models.Enums
{
    public enum TradingViewMode
    {
        FullScreen,
        Classic,
        ChartOnly,
    }
}
