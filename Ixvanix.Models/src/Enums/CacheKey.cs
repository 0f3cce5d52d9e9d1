/*
 * Names the keys for cached entries, numbered from zero in declared order. Inserting or reordering
 * members changes the value of every later key, and Exchange, being zero, is the default.
 */
namespace Ixvanix.Models.Enums
{
    public enum CacheKey
    {
        Exchange,
        Market,
        MarketBySymbol,
        CoinInfo,
        ExtendedCoinInfo,
        CoinInfoTimeStamp,
        TotalBalance,
        Balance,
        CandleUpdate,
        CandleUpdateTime,
        CandleUpdateSyncLock,
        MarketsUpdateSyncLock,
        CandleStorageInitialized,
        Ticker,
        Article,
        MarketLeverage,
        OrderViewModelType,
        OrderCreatorInfo,
        CandlesSubscriptionHandler,
        Position,
    }
}
