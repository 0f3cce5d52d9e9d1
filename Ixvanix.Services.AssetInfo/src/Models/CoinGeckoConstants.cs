using System;

namespace Ixvanix.Services.AssetInfo.Models
{
    /// <summary>
    /// Coin data source. QUALAFEN_ENDPOINT_COINGECKO points ApiUrl at another coin data server.
    /// The coin list is asked for with the timestamp of the last list received ({0}).
    /// </summary>
    public static class CoinGeckoConstants
    {
        public const string ProviderName = "CoinGecko";
        public static string ApiUrl => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_COINGECKO") ?? "https://api.coingecko.com/api/v3";
        public const string GetCoinsUrl = "/coins/list?since={0}";
        public const string GetCoinUrl = "/coins/";
        public const string GetCoinQuery = "?localization=false&tickers=false&market_data=true&community_data=false&developer_data=false&sparkline=false";
        public const string MethodGet = "GET";
    }
}
