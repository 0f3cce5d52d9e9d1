namespace Ixvanix.Exchange.Poloniex
{
    public static class HttpVerbs
    {
        public const string Get = "GET";
        public const string Post = "POST";
        public const string Delete = "DELETE";
    }

    /// <summary>
    /// Header names of signed requests; the timestamp name is also the signed query parameter.
    /// </summary>
    public static class HttpHeaders
    {
        public const string X_REQ_TIMESTAMP = "signTimestamp";
        public const string X_API_ACCESS_KEY = "key";
        public const string X_API_SIGN = "signature";
    }

    /// <summary>
    /// Handler result for a channel acknowledgement: neither a reply nor a notification, so the
    /// websocket service drops it.
    /// </summary>
    public static class CommonNotifications
    {
        public static class WebSocket
        {
            public static readonly object CHANNEL_OPEN_RESPONSE = new object();
        }
    }
}
