namespace Ixvanix.Services.Markets
{
    internal static class Constants
    {
        public static class CacheKeys
        {
            // Same key as the tickers of an exchange in the exchanges service's cache ("Ticker_{exchangeId}").
            public const string EXCHANGE_TICKERS_KEY = "Ticker_";
            public const string ASSETS_KEY = "Assets_";
        }
    }

    internal static class GlobalSettings
    {
        public const string StorageName = Ixvanix.Constants.DB.MarketDB;
    }
}

namespace Ixvanix.Constants
{
    /// <summary>
    /// One store for the program's own data: exchanges, alerts, quick charts, multi-charts, settings.
    /// </summary>
    internal static class DB
    {
        public const string MarketDB = global::Ixvanix.Common.Constants.ApplicationDatabase;
    }
}
