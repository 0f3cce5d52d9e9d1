namespace Ixvanix.Exchange.Binance
{
    /// <summary>
    /// REST paths, joined to Api.Endpoint, and the symbol status of a tradable pair.
    /// </summary>
    public static class BinanceConstants
    {
        public const string EXCHANGE_INFO_URL = "exchangeInfo";
        public const string TICKER_URL = "ticker/24hr";
        public const string TRADING = "TRADING";
    }

    /// <summary>
    /// HTTP verbs for RalroRel.HttpClient's method argument.
    /// </summary>
    public static class HttpMethod
    {
        public const string GET = "GET";
        public const string POST = "POST";
    }
}
