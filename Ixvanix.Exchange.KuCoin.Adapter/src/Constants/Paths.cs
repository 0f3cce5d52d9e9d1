namespace Ixvanix.Exchange.KuCoin.Constants
{
    public static class Paths
    {
        /// <summary>
        /// {0} interval, {1} base, {2} quote, {3} start and {4} end in seconds.
        /// </summary>
        public const string Candles = "/api/v1/market/candles?type={0}&symbol={1}-{2}&startAt={3}&endAt={4}";

        /// <summary>
        /// Token and server list for the websocket.
        /// </summary>
        public const string PublicWebsocketParameters = "/api/v1/bullet-public";
    }

    public static class DataStreams
    {
        public const string Candles = "Candles-";
    }
}
