/*
 * Lists kinds of asset link, numbered from zero in declared order, so reordering changes each
 * member's value.
 */
namespace Ixvanix.Models.Enums
{
    public enum AssetLinkType
    {
        Explorer,
        Chat,
        Forum,
        HomePage,
        Blog,
        Announcements,
        Twitter,
        Telegram,
        Facebook,
        SubReddit,
        CoinGecko,
        CoinMarketCap,
        LunarCrush,
        Messari,
    }
}
